#!/usr/bin/env bash
# Stops the stand-in servers that start.sh started.
run=${SERVERS_RUN:-/tmp/lyncplus-servers}
[ -f "$run/nginx/nginx.pid" ] && kill "$(cat "$run/nginx/nginx.pid")" 2>/dev/null
[ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null
rm -f "$run/fastcgi.pid" "$run/nginx/nginx.pid"
echo "servers: stopped"
