#!/usr/bin/env bash
# Starts the portal at http://127.0.0.1:$PORTAL_PORT/portal/ : builds the stand-ins into the
# site's bin/, then serves the site with fastcgi-mono-server4 behind nginx, on loopback only.
# Settings: portal.conf. Stops on Ctrl+C or SIGTERM.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
source "$ROOT/portal.conf"
[ -n "${PORTAL_SKIP_BUILD:-}" ] || dotnet build "$ROOT/stubs/stubs.sln" -nologo -v q
mkdir -p "$PORTAL_RUN/tmp"
cat > "$PORTAL_RUN/nginx.conf" <<CONF
daemon off;
pid $PORTAL_RUN/nginx.pid;
error_log $PORTAL_RUN/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $PORTAL_RUN/tmp/body;
  fastcgi_temp_path $PORTAL_RUN/tmp/fastcgi;
  proxy_temp_path $PORTAL_RUN/tmp/proxy;
  uwsgi_temp_path $PORTAL_RUN/tmp/uwsgi;
  scgi_temp_path $PORTAL_RUN/tmp/scgi;
  server {
    listen 127.0.0.1:$PORTAL_PORT;
    root $PORTAL_SITE;
    location /portal/ {
      fastcgi_pass 127.0.0.1:$PORTAL_FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/portal:"$PORTAL_SITE" /socket=tcp:127.0.0.1:$PORTAL_FCGI_PORT &
FCGI=$!
trap 'kill $FCGI 2>/dev/null; kill $(cat "$PORTAL_RUN/nginx.pid" 2>/dev/null) 2>/dev/null' EXIT
trap 'exit 0' TERM INT
echo "TIPortal: http://127.0.0.1:$PORTAL_PORT/portal/"
nginx -c "$PORTAL_RUN/nginx.conf" -p "$PORTAL_RUN" &
wait
