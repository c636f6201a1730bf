#!/usr/bin/env bash
# Installs the Debian packages that Dallefen runs on (when missing) and builds the site into src/bin.
set -e
cd "$(dirname "$0")/.."
need=""
for package in mono-complete mono-fastcgi-server4 libmono-microsoft-web-infrastructure1.0-cil nginx mariadb-server curl; do
  dpkg -s "$package" >/dev/null 2>&1 || need="$need $package"
done
if [ -n "$need" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
dotnet build src/Dallefen.csproj -nologo -v q -clp:ErrorsOnly
