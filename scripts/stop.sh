#!/usr/bin/env bash
# Stops what scripts/start.sh started (MariaDB keeps running).
cd "$(dirname "$0")/.."
for name in nginx fastcgi sms-gateway mail; do
  if [ -f ".run/$name.pid" ]; then
    kill -- "-$(cat ".run/$name.pid")" 2>/dev/null || kill "$(cat ".run/$name.pid")" 2>/dev/null
    rm -f ".run/$name.pid"
  fi
done
true
