#!/bin/bash
# Starts the site on http://127.0.0.1:8080/: MariaDB, the OFDB and PMSDB databases with their sample
# data (loaded anew with --fresh, else only where missing), the build, fastcgi-mono-server4 and nginx.
set -e
cd "$(dirname "$0")"
site=$PWD/src
mysqladmin ping >/dev/null 2>&1 || service mariadb start
if [ "$1" = --fresh ] || ! mysql -e 'USE PMSDB' 2>/dev/null; then
    mysql < db/of.sql
    mysql < db/pms.sql
fi
dotnet build src/PMS.csproj -nologo -v q
pkill -f fastcgi-mono-server4 || true
nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 > /tmp/pms-fastcgi.log 2>&1 &
cat > /tmp/pms-nginx.conf <<CONF
pid /tmp/pms-nginx.pid;
error_log /tmp/pms-nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c /tmp/pms-nginx.conf -s stop 2>/dev/null || true
sleep 1
nginx -c /tmp/pms-nginx.conf
url=http://127.0.0.1:8080/PMS/frmHoldingSummary.aspx
for i in $(seq 60); do
    curl -sfo /dev/null "$url" && break
    sleep 2
done
echo "The holding summary: $url"
