#!/usr/bin/env bash
# Stops the stand-in servers that start.sh started, and waits until they have ended.
run=${SERVERS_RUN:-/tmp/lyncplus-servers}
pids=$(cat "$run/nginx/nginx.pid" "$run/fastcgi.pid" 2>/dev/null)
[ -n "$pids" ] && kill $pids 2>/dev/null
for pid in $pids; do
  for i in $(seq 1 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
done
rm -f "$run/fastcgi.pid" "$run/nginx/nginx.pid"
echo "servers: stopped"
