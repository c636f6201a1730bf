#!/usr/bin/env bash
# Starts Dallefen and leaves it serving on http://127.0.0.1:6040: MariaDB with the database, user and schema,
# the SMTP stand-in (port 6025), the SMS gateway stand-in (port 6042), fastcgi-mono-server4 (port 6041) and nginx.
# What the stand-ins receive is kept in .run/mail.log and .run/sms.log.
set -e
cd "$(dirname "$0")/.."
bash scripts/install.sh
root=$(pwd)
run=$root/.run
mkdir -p "$run/nginx-tmp"

service mariadb start >/dev/null
mysql -e "CREATE DATABASE IF NOT EXISTS dallefen CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'dallefen'@'localhost' IDENTIFIED BY 'dallefen';
  CREATE USER IF NOT EXISTS 'dallefen'@'127.0.0.1' IDENTIFIED BY 'dallefen';
  GRANT ALL ON dallefen.* TO 'dallefen'@'localhost';
  GRANT ALL ON dallefen.* TO 'dallefen'@'127.0.0.1';"
mysql dallefen < db/schema.sql

start() { # name, command...: output goes to .run/<name>.log
  local name=$1; shift
  if [ -f "$run/$name.pid" ] && kill -0 "$(cat "$run/$name.pid")" 2>/dev/null; then return; fi
  setsid "$@" >>"$run/$name.log" 2>&1 < /dev/null &
  echo $! > "$run/$name.pid"
}
start mail python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:6025
start sms-gateway python3 -u stubs/sms-gateway.py 127.0.0.1:6042 "$run/sms.log"
start fastcgi fastcgi-mono-server4 --applications=/:"$root/src" --socket=tcp:127.0.0.1:6041
sed -e "s|@SITE@|$root/src|g" -e "s|@RUN@|$run|g" conf/nginx.conf > "$run/nginx.conf"
start nginx nginx -c "$run/nginx.conf" -p "$run"

for i in $(seq 1 120); do
  if [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:6040/)" = 200 ]; then
    echo "Dallefen is serving on http://127.0.0.1:6040/"
    exit 0
  fi
  sleep 1
done
echo "Dallefen did not answer on http://127.0.0.1:6040/ (see .run/*.log)" >&2
exit 1
