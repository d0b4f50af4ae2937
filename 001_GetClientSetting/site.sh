#!/usr/bin/env bash
# サイト（src）を Debian の fastcgi-mono-server4 と nginx で http://127.0.0.1:$SITE_PORT/ に起動・停止する。
# Windows では IIS が src をホストする。
# 使い方: bash 001_GetClientSetting/site.sh start | stop
# 設定: SITE_PORT（既定 8080）、SITE_FASTCGI_PORT（nginx から FastCGI サーバーへ、既定 9000）
set -eu
here=$(cd "$(dirname "$0")" && pwd)
run=$here/run
port=${SITE_PORT:-8080}
fastcgi=${SITE_FASTCGI_PORT:-9000}

case "${1:-}" in
start)
    mkdir -p "$run"
    cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    server {
        listen 127.0.0.1:$port;
        root $here/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fastcgi;
        }
    }
}
CONF
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$here/src" /socket=tcp:127.0.0.1:$fastcgi \
        > "$run/fastcgi.log" 2>&1 &
    echo $! > "$run/fastcgi.pid"
    nginx -p "$run" -c "$run/nginx.conf"
    # 最初の要求でサイトが立ち上がるまで待つ
    for i in $(seq 60); do
        curl -sf "http://127.0.0.1:$port/api/MacLatestVer" > /dev/null && exit 0
        sleep 1
    done
    echo "site did not answer on port $port; see $run" >&2
    exit 1
    ;;
stop)
    nginx -p "$run" -c "$run/nginx.conf" -s stop 2> /dev/null || true
    kill "$(cat "$run/fastcgi.pid")" || true
    ;;
*)
    echo "usage: $0 start | stop" >&2
    exit 2
    ;;
esac
