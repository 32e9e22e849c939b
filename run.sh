#!/usr/bin/env bash
# VELLAREX: install what is missing, build, start, test.
#   ./run.sh test               install, build, start on 127.0.0.1, run every test, stop
#   PORT=8080 ./run.sh start    install, build and serve on 127.0.0.1:$PORT until Ctrl-C
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9123}
DB=vellarex
RUN_DIR=/tmp/vellarex-run

install() {
  local missing=()
  command -v mono >/dev/null || missing+=(mono-complete)
  command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
  command -v nginx >/dev/null || missing+=(nginx-light)
  ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1 || missing+=(postgresql)
  if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
  fi
}

database() {
  local version
  version=$(ls /usr/lib/postgresql | sort -n | tail -1)
  pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main >/dev/null
  if pg_lsclusters -h | grep -q "^$version main [0-9]* down"; then
    # a server killed without a shutdown leaves its socket lock behind, naming a PID that may be reused
    rm -f /var/run/postgresql/.s.PGSQL.5432.lock
    pg_ctlcluster "$version" main start </dev/null >/dev/null 2>&1 || true
  fi
  for _ in $(seq 1 60); do su postgres -c "pg_isready -q" && break; sleep 1; done
  su postgres -c "pg_isready -q" || { tail -5 /var/log/postgresql/postgresql-"$version"-main.log >&2; return 1; }
  if [ "${1:-}" = fresh ]; then su postgres -c "dropdb --if-exists --force $DB"; fi
  su postgres -c "psql -tAc \"select 1 from pg_roles where rolname='$DB'\"" | grep -q 1 ||
    su postgres -c "psql -qc \"create role $DB login password '$DB'\""
  if ! su postgres -c "psql -tAc \"select 1 from pg_database where datname='$DB'\"" | grep -q 1; then
    su postgres -c "createdb -O $DB $DB"
    PGPASSWORD=$DB psql -q -h 127.0.0.1 -U $DB -d $DB -v ON_ERROR_STOP=1 -f stubs/init.sql -f db/schema.sql
  fi
}

build() {
  dotnet build src/VELLAREX.csproj -nologo -v q
}

serve() {
  mkdir -p "$RUN_DIR"
  cat > "$RUN_DIR/nginx.conf" <<CONF
daemon off;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN_DIR;
  server {
    listen 127.0.0.1:$PORT;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $ROOT/src\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
  MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FCGI_PORT \
    </dev/null > "$RUN_DIR/fastcgi.log" 2>&1 &
  FCGI_PID=$!
  nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR" </dev/null > "$RUN_DIR/nginx.log" 2>&1 &
  NGINX_PID=$!
  trap 'kill $NGINX_PID $FCGI_PID 2>/dev/null || true' EXIT
}

wait_ready() {
  for _ in $(seq 1 120); do
    curl -s -o /dev/null "http://127.0.0.1:$PORT/swagger/docs/v1" && return 0
    sleep 1
  done
  echo "the program did not start; see $RUN_DIR/fastcgi.log" >&2
  return 1
}

case "${1:-}" in
  start)
    install; database; build; serve
    wait_ready && echo "VELLAREX on http://127.0.0.1:$PORT/ (Swagger: /swagger/ui/index)"
    wait $NGINX_PID
    ;;
  test)
    install; database fresh; build; serve; wait_ready
    VELLAREX_URL="http://127.0.0.1:$PORT" dotnet test tests/VELLAREX.Tests.csproj -nologo
    ;;
  *)
    echo "usage: ./run.sh test | PORT=8080 ./run.sh start" >&2
    exit 2
    ;;
esac
