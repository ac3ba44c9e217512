#!/usr/bin/env bash
# Serves the example site at http://127.0.0.1:PORT/ (default 8080) until Ctrl-C: nginx in front of
# Mono's FastCGI server (on PORT+1). Debian's xsp4 4.2 does not start under its Mono 6.8 (a
# TypeLoadException on Mono.Security's TLS types), so this takes its place.
set -eu
port=${1:-8080}
site=$(cd "$(dirname "$0")" && pwd)
run=$(mktemp -d)
mkdir "$run/tmp"
cat > "$run/nginx.conf" <<CONF
pid nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_body_temp_path tmp; fastcgi_temp_path tmp; proxy_temp_path tmp; uwsgi_temp_path tmp; scgi_temp_path tmp;
  server {
    listen 127.0.0.1:$port;
    location / {
      root $site;
      index Default.aspx;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$((port + 1));
    }
  }
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
fcgi=$!
nginx -e stderr -p "$run" -c "$run/nginx.conf" -g 'daemon off;' &
ngx=$!
trap 'kill $fcgi $ngx 2>/dev/null; rm -rf "$run"' EXIT INT TERM
echo "Serving http://127.0.0.1:$port/Default.aspx"
wait
