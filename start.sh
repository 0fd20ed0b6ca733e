#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1:$PORT/ through fastcgi-mono-server4 behind nginx.
#   PORT       the port that nginx listens on (default 8080)
#   FCGI_PORT  the port of the FastCGI server (default PORT + 1)
#   SITE       the site folder to serve (default src/ beside this script)
#   NO_BUILD=1 serves SITE as it is, without building
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
SITE=$(cd "${SITE:-$here/src}" && pwd)
[ "${NO_BUILD:-}" = 1 ] || dotnet build "$here/src/GestorHtm.csproj" -nologo -v q

run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
user $(id -un);
daemon off;
pid $run/nginx.pid;
events {}
http {
  access_log off;
  client_max_body_size 100m;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    location = / { return 302 /Default.aspx; }
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      fastcgi_read_timeout 300s;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $SITE\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
nginx -p "$run" -e "$run/error.log" -c "$run/nginx.conf" &
trap 'kill $! 2>/dev/null; rm -rf "$run"' EXIT
echo "Serving $SITE on http://127.0.0.1:$PORT/"
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FCGI_PORT"
