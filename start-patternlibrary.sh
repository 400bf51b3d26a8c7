#!/bin/bash
# Builds and starts PatternLibrary on 127.0.0.1: s3rver (the S3 stand-in in stubs/s3rver),
# fastcgi-mono-server4 running the web root PatternLibrary/src, and nginx in front of it.
# Their PIDs go to $PATTERNLIBRARY_RUN/*.pid (stop: kill $(cat $PATTERNLIBRARY_RUN/*.pid)).
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=${PATTERNLIBRARY_RUN:-/tmp/patternlibrary}
PORT=${PATTERNLIBRARY_PORT:-8090}
mkdir -p "$RUN/s3" "$RUN/nginx"

dotnet build PatternLibrary/src -nologo -v q
[ -d stubs/s3rver/node_modules ] || (cd stubs/s3rver && npm install --no-audit --no-fund)

stubs/s3rver/node_modules/.bin/s3rver -d "$RUN/s3" -a 127.0.0.1 -p 4568 --silent --configure-bucket patternlibrary > "$RUN/s3rver.log" 2>&1 &
echo $! > "$RUN/s3rver.pid"
fastcgi-mono-server4 /applications=/:"$ROOT/PatternLibrary/src/" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
cat > "$RUN/nginx/nginx.conf" <<EOF
daemon off;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/nginx;
    fastcgi_temp_path $RUN/nginx;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/PatternLibrary/src;
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
EOF
nginx -c "$RUN/nginx/nginx.conf" > "$RUN/nginx.log" 2>&1 &
echo $! > "$RUN/nginx.pid"

# The first request compiles the application and creates the database.
for i in $(seq 120); do
    curl -sf -o /dev/null "http://127.0.0.1:$PORT/" && break
    sleep 1
done
echo "PatternLibrary: http://127.0.0.1:$PORT/"
