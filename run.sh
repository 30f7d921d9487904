#!/bin/sh
# ./run.sh start  installs what is missing, builds, and serves the site at http://127.0.0.1:8080/ in the foreground
# ./run.sh test   does the same with the site in the background, runs the tests, then stops the site
set -e
cd "$(dirname "$0")"
root=$(pwd)
if ! dpkg -s mono-devel mono-fastcgi-server4 nginx-light postgresql >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mono-fastcgi-server4 nginx-light postgresql
fi
dotnet build lib
pg_ctlcluster 15 main start 2>/dev/null || true
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='evretix'\"" | grep -q 1 ||
    su postgres -c "psql -c \"CREATE ROLE evretix LOGIN PASSWORD 'evretix'\" -c 'CREATE DATABASE evretix OWNER evretix'"
PGPASSWORD=evretix psql -h 127.0.0.1 -U evretix -d evretix -q -f db/schema.sql
cat > /etc/nginx/conf.d/evretix.conf <<CONF
server {
    listen 127.0.0.1:8080;
    root $root/src;
    location / {
        include /etc/nginx/fastcgi_params;
        fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        fastcgi_param PATH_INFO "";
        fastcgi_pass 127.0.0.1:9000;
    }
}
CONF
nginx -s reload 2>/dev/null || nginx
export MONO_IOMAP=all
if [ "$1" = start ]; then
    exec fastcgi-mono-server4 /applications=/:"$root"/src/ /socket=tcp:127.0.0.1:9000
fi
fastcgi-mono-server4 /applications=/:"$root"/src/ /socket=tcp:127.0.0.1:9000 >/tmp/evretix-site.log 2>&1 &
site=$!
trap 'kill $site' EXIT
for i in $(seq 120); do curl -sf http://127.0.0.1:8080/user/login.aspx >/dev/null && break; sleep 1; done
dotnet test tests
