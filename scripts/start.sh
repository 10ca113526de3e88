#!/usr/bin/env bash
# Starts the service as it runs here: PostgreSQL with the schema and sample data (loaded if needed),
# then mono-fastcgi-server4 serving web/ (the service) and stubs/processors/ (the processor stand-ins)
# behind nginx on 127.0.0.1:${APG_PORT:-8088}. Builds first unless --no-build. Re-running restarts the host.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${APG_PORT:-8088}
fcgi=${APG_FASTCGI_PORT:-9088}
run=${APG_RUN_DIR:-/tmp/apg-host}
mkdir -p "$run" "$run/mail"

if [ "${1:-}" != "--no-build" ]; then
  dotnet build "$root/src/AdvancedPaymentAuthorization.csproj" -nologo -v q
  dotnet build "$root/stubs/processors/Processors.csproj" -nologo -v q
fi

bash "$root/db/setup.sh" --if-needed

# stop an earlier host (by command line: a pid file may outlive its process)
pkill -f "fastcgi-mono-server4.*$run" 2>/dev/null || true
pkill -f "nginx -c $run/nginx.conf" 2>/dev/null || true
rm -f "$run/fastcgi.pid" "$run/nginx.pid"
sleep 1

export MONO_IOMAP=all
nohup fastcgi-mono-server4 "--applications=/:$root/web/,/processors:$root/stubs/processors/" \
  "--socket=tcp:127.0.0.1:$fcgi" --logfile="$run/fastcgi.log" --loglevels=Standard \
  >"$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"

cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi_temp;
  proxy_temp_path $run/proxy_temp;
  scgi_temp_path $run/scgi_temp;
  uwsgi_temp_path $run/uwsgi_temp;
  server {
    listen 127.0.0.1:$port;
    server_name 127.0.0.1;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"

# wait until the host answers
for i in $(seq 1 60); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/processors/" || true)
  if [ "$code" != "000" ] && [ "$code" != "502" ]; then break; fi
  sleep 1
done
echo "serving http://127.0.0.1:$port/AdvancedPaymentAuthorization.asmx and http://127.0.0.1:$port/processors/"
