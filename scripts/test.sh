#!/usr/bin/env bash
# Installs what is missing, builds, starts Dallefen, runs the tests against the running site, stops what it started.
# The last line is "N passed, N failed"; the exit code is non-zero on a failure.
set -u
cd "$(dirname "$0")/.."
mariadb_was_running=no
service mariadb status >/dev/null 2>&1 && mariadb_was_running=yes
bash scripts/start.sh
started=$?
rc=1
rm -rf .run/test-results
if [ $started = 0 ]; then
  dotnet test tests/Dallefen.Tests -nologo --logger "trx;LogFileName=results.trx" --results-directory .run/test-results
  rc=$?
fi
bash scripts/stop.sh
[ $mariadb_was_running = no ] && service mariadb stop >/dev/null 2>&1
counters=$(grep -o '<Counters [^>]*' .run/test-results/results.trx 2>/dev/null)
passed=$(echo "$counters" | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*')
failed=$(echo "$counters" | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-0} failed"
[ $started = 0 ] && [ $rc = 0 ] && [ "${passed:-0}" -gt 0 ]
