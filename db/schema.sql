-- VELLAREX database: every table and view the given SQL uses. Types are ones SQL Server also has
-- (nvarchar as varchar, nvarchar(max) as varchar(4000), bit as int); on PostgreSQL, datetime is
-- the domain that the stand-in's init.sql defines.

create table eCodeList (
  CodeKey varchar(8), CodeId varchar(20), CodeDesc varchar(200), CodeDescEn varchar(200),
  CodeOrder int, DispYn char(1), EnableYn char(1)
);

create table eEventMain (
  EvNo varchar(20), EvType varchar(3), EvSubType varchar(3), EvListImg varchar(500), EvMainImg varchar(500),
  EvName varchar(200), EvNameEn varchar(200), EvDateSt datetime, EvDateEn datetime, EvLocationNo varchar(3),
  EvTagSet varchar(500), EvInfo varchar(4000), EvInfoEn varchar(4000), EvOrder int, EvAge varchar(3),
  NumOfJoin int, EvCost int, EvShowTimes varchar(100), SignUpLink varchar(500), NoticeCode varchar(3),
  PublishDateSt datetime, PublishDateEn datetime, VerifyYn char(1), PublishYn char(1)
);

create table eExhibition (
  ExNo varchar(20), ExType varchar(3), ExListImg varchar(500), ExMainImg varchar(500), ExName varchar(200),
  ExNameEn varchar(200), ExDateSt datetime, ExDateEn datetime, ExLocationNo varchar(3), ExTagSet varchar(500),
  ExInfo varchar(4000), ExInfoEn varchar(4000), ExOrder int, ExCost int, ExShowTimes varchar(100),
  BuyLink varchar(500), TourLink varchar(500), ExAge varchar(3), NumOfJoin int, NoticeCode varchar(3),
  ExCategory varchar(3), ExVerifyYn char(1), PublishDateSt datetime, PublishDateEn datetime
);

create table eMedia (
  MediaNo varchar(20), PublishDate datetime, MediaOrder int, MediaTitle varchar(200), MediaTitleEn varchar(200),
  MediaSubtitle varchar(500), MediaSubtitleEn varchar(500), MediaUrl varchar(500), MediaImg varchar(500),
  IsYT char(1), EvTagSet varchar(500)
);

-- EvNo is a key shared by every content type.
create table eEventDetail (
  EvNo varchar(20), EvLang varchar(2), DataSeq varchar(3), SectionType varchar(3),
  SectionDesc varchar(4000), SectionLink varchar(500)
);

create table eLinks (EvNo varchar(20), DataSeq varchar(3), LinkName varchar(200), LinkNameEn varchar(200), LinkUrl varchar(500));
create table eRelation (EvNo varchar(20), RelateNo varchar(20), RelateType varchar(3), DataSeq varchar(3));
create table eSponsor (EvNo varchar(20), DataSeq varchar(3), SpType varchar(3), SpName varchar(200), SpLogo varchar(500));
create table eEventImg (EvNo varchar(20), DataSeq varchar(3), EvImg varchar(500));
create table eFileDownload (EvNo varchar(20), DataSeq varchar(3), FileName varchar(200), FileNameEn varchar(200), FileUrl varchar(500));
create table eExMedia (ExNo varchar(20), DataSeq varchar(3), MediaUrl varchar(500), MediaImg varchar(500), MediaTitle varchar(200), MediaTitleEn varchar(200));
create table eExPublication (
  ExNo varchar(20), DataSeq varchar(3), pTitle varchar(200), pTitleEn varchar(200), pSubTitle varchar(200),
  pSubTitleEn varchar(200), pUrl varchar(500), pImg varchar(500)
);
create table eArtList (ExNo varchar(20), VaNo int, ExVaType varchar(3), DataSeq varchar(3));
create table eArtwork (
  ExNo varchar(20), AwSeq varchar(3), AwName varchar(200), AwNameEn varchar(200), Author varchar(200),
  AuthorEn varchar(200), Years varchar(50), Mate varchar(200), MateEn varchar(200), Spec varchar(200),
  SpecEn varchar(200), Credit varchar(200), CreditEn varchar(200)
);
create table eArtworkImg (ExNo varchar(20), AwSeq varchar(3), DataSeq varchar(3), AwImg varchar(500));

create table eResidencies (
  ExNo varchar(20), ExCountry varchar(3), ExMedia varchar(3), ExTheme varchar(3), ExCycle varchar(3),
  ExListImg varchar(500), ExArtist varchar(200), ExArtistEn varchar(200), ExDateSt datetime, ExDateEn datetime,
  ExOrder int, PublishDateSt datetime, PublishDateEn datetime, ExVerifyYn char(1)
);

-- Neither has DataSeq or RelateType: the relation queries order by eRelation's, unqualified.
create table ePublicArt (
  EvNo varchar(20), EvType varchar(3), EvMainImg varchar(500), EvListImg varchar(500), EvName varchar(200),
  EvNameEn varchar(200), EvAuthor varchar(200), EvAuthorEn varchar(200), EvYear varchar(10), EvOrder int,
  PublishDateSt datetime, PublishDateEn datetime, VerifyYn char(1)
);
create table eInitiative (
  EvNo varchar(20), EvMainImg varchar(500), EvListImg varchar(500), EvName varchar(200),
  EvNameEn varchar(200), EvAuthor varchar(200), EvAuthorEn varchar(200), EvYear varchar(10), EvOrder int,
  PublishDateSt datetime, PublishDateEn datetime, VerifyYn char(1)
);

create table eSlides (
  SdOrder int, SdImg varchar(500), SdUrl varchar(500), SlideTitle varchar(200), SlideTitleEn varchar(200),
  SlideSubtitle varchar(200), SlideSubtitleEn varchar(200), StartDate date, EndDate date
);
create table cCal (calDate date, openTime time, closeTime time);

create table eApplInfo (
  ApNo varchar(20), ApTitle varchar(200), ApInfo varchar(4000), ApImg varchar(500), ApTerms varchar(4000),
  ApRegulations varchar(500), ApSpace varchar(500), ApDateStart date, ApDateEnd date, ApEnableYn char(1),
  ExTitleYn char(1), ExDescYn char(1), ExArtYn char(1), ExTeamYn char(1), ExSpaceYn char(1), AwNameYn char(1),
  AwDescYn char(1), AwImgYn char(1), AwYearYn char(1), AwMateYn char(1), AwSpecYn char(1), AwCreditYn char(1),
  AwVideoLinkYn char(1), AwVoiceLinkYn char(1)
);
create table eApplMain (
  ApNo varchar(20), ApName varchar(100), ApEmail varchar(200), ApId varchar(20), ApIdFront varchar(500),
  ApIdBack varchar(500), ApBirthday date, ExTitle varchar(200), ExDesc varchar(4000), ExTeam varchar(4000),
  ExSpace varchar(500), ApStatus varchar(3)
);
create table eApplArtist (ApNo varchar(20), ApId varchar(20), ExSeq varchar(3), ExArtDesc varchar(4000));
create table eApplArtwork (
  ApNo varchar(20), ApId varchar(20), AwSeq varchar(3), AwName varchar(200), AwDesc varchar(4000), AwYear varchar(50),
  AwMate varchar(200), AwSpec varchar(200), AwCredit varchar(200), AwVideoLink varchar(500), AwVoiceLink varchar(500)
);
create table eApplArtworkImg (ApNo varchar(20), ApId varchar(20), AwSeq varchar(3), DataSeq varchar(3), AwImg varchar(500));

create table cVarArt (
  VA_No int, VA_Pic varchar(500), VA_AuthCH varchar(200), VA_AuthEN varchar(200), VAS_BrfIntroCH varchar(4000),
  VAS_BrfIntroEN varchar(4000), VAS_CV_CH varchar(4000), VAS_CV_EN varchar(4000), VA_Birthday date, VA_DeathDay date
);

create table cCollection (
  CN_Rno varchar(20), CN_Type varchar(3), CN_Class varchar(500), CN_Keywords varchar(500), CN_Material_M varchar(500),
  CN_Material_S varchar(500), CN_Material_S_EN varchar(500), CN_Title_TW varchar(500), CN_Title_EN varchar(500),
  CN_Description_TW varchar(4000), CN_Description_EN varchar(4000), CN_Age varchar(50), CN_AgeDesc varchar(200),
  CN_AgeDesc_EN varchar(200), CN_Size_H varchar(20), CN_Size_W varchar(20), CN_Size_D varchar(20),
  CN_SpecDesc varchar(500), CN_RecordGroups varchar(200), CN_SubRecordGroups varchar(200), CN_Set varchar(200),
  CN_File varchar(200), CN_Case varchar(200), CN_CollType varchar(100), VA_No int, CN_Consult varchar(3),
  Is_Publish int, Is_Featured int, MODIFYDT datetime
);
create table cCollectionImgs (CN_Rno varchar(20), DataSeq varchar(3), Is_Publish int, ImgPath varchar(500));
create table cCollectionRelated (CN_Rno varchar(20), CN_Rno_Related varchar(20), DataSeq varchar(3));
create table cCollectionFeatured (
  CF_No varchar(20) unique, CF_Img varchar(500), CFName_TW varchar(500), CFName_EN varchar(500),
  CFInfo_TW varchar(4000), CFInfo_EN varchar(4000), CF_RecordGroups varchar(200), tags varchar(500),
  CN_Type int, IsPublish int, MODIFYDT datetime
);
create table cCollectionFeaturedDetail (
  CF_No varchar(20), CFLang varchar(2), DataSeq varchar(3), SectionType varchar(3),
  SectionDesc varchar(4000), SectionLink varchar(500)
);
create table cCollectionFeaturedCP (CF_No varchar(20), CN_Rno varchar(20), DataSeq varchar(3));
-- Store '' rather than NULL: it is joined to isnull(..., '').
create table CollectionRecordGroupOrder (
  CN_RecordGroups varchar(200), CN_SubRecordGroups varchar(200), CN_Set varchar(200), CN_File varchar(200),
  Order_RecordGroups int, Order_SubRecordGroups int, Order_Set int, Order_File int
);

create table cBook (
  B_No varchar(20), B_Type varchar(3), B_Name_TW varchar(500), B_Name_EN varchar(500), B_Inday date,
  B_Img varchar(500), B_Img2 varchar(500), B_Author varchar(200), B_Lang varchar(50), B_Price varchar(20),
  B_Issuer varchar(200), PublishDateSt datetime, PublishDateEn datetime, ExVerifyYn char(1), ExOrder int
);
create table cBookDetail (
  B_No varchar(20), B_Lang varchar(2), DataSeq varchar(3), SectionType varchar(3),
  SectionDesc varchar(4000), SectionLink varchar(500)
);
create table cGovOpenData (G_No varchar(20), G_Type varchar(10), G_Inday date, G_Name varchar(500), G_Name_EN varchar(500));

-- LINE members that SP_SetLineMember stores, with the columns of Models/LineMember.cs.
create table LineMember (
  Name varchar(200), Email varchar(200), TAG varchar(500), Memo varchar(4000), CREATEDT datetime, UID varchar(100)
);

-- One row per collection item, with its class and keyword names built as the controller's CTEs do.
create view v_cCollection as
select A.CN_Rno, A.CN_Type, A.CN_Class, A.CN_Keywords,
       (select STRING_AGG(c.CodeDesc, ',') from STRING_SPLIT(A.CN_Class, ',') s
          join eCodeList c on c.CodeKey in ('INF01009', 'INF01025') and s.value = c.CodeId) as CN_Class_TW,
       (select STRING_AGG(c.CodeDescEn, ',') from STRING_SPLIT(A.CN_Class, ',') s
          join eCodeList c on c.CodeKey in ('INF01009', 'INF01025') and s.value = c.CodeId) as CN_Class_EN,
       (select STRING_AGG(c.CodeDesc, ',') from STRING_SPLIT(A.CN_Keywords, ',') s
          join eCodeList c on c.CodeKey = 'INF01024' and s.value = c.CodeId) as CN_Keywords_TW,
       (select STRING_AGG(c.CodeDescEn, ',') from STRING_SPLIT(A.CN_Keywords, ',') s
          join eCodeList c on c.CodeKey = 'INF01024' and s.value = c.CodeId) as CN_Keywords_EN,
       A.CN_Title_TW, A.CN_Title_EN, A.CN_Description_TW, A.CN_Description_EN,
       A.CN_Age, A.CN_AgeDesc, A.CN_AgeDesc_EN, B.VA_AuthCH, B.VA_AuthEN,
       (select CI.ImgPath from cCollectionImgs CI where CI.CN_Rno = A.CN_Rno and CI.DataSeq = '001' and CI.Is_Publish = 1) as PreImage,
       A.Is_Featured, A.MODIFYDT
from cCollection A
left join cVarArt B on A.VA_No = B.VA_No
where A.Is_Publish = 1;
