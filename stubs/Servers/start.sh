#!/usr/bin/env bash
# Stand-in servers: starts the ASP.NET site in this folder (fastcgi-mono-server4) behind nginx on
# 127.0.0.1:80. Run state goes to $SERVERS_RUN (default /tmp/lyncplus-servers). Stop with stop.sh.
set -e
here=$(cd "$(dirname "$0")" && pwd)
run=${SERVERS_RUN:-/tmp/lyncplus-servers}
mkdir -p "$run/tmp" "$run/nginx"
"$here/stop.sh" >/dev/null 2>&1 || true
"$here/tls.sh"
sed -e "s#@ROOT@#$here#g" -e "s#@RUN@#$run#g" "$here/nginx.conf" > "$run/nginx.conf"
export MONO_IOMAP=all
TMPDIR="$run/tmp" nohup fastcgi-mono-server4 /applications=/:"$here" /socket=tcp:127.0.0.1:9009 \
  > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf" -p "$run/nginx"
for i in $(seq 1 60); do
  curl -sf -o /dev/null http://127.0.0.1/Update/UpdateList.xml && { echo "servers: up on 127.0.0.1"; exit 0; }
  sleep 1
done
echo "servers: did not answer; see $run/fastcgi.log" >&2
exit 1
