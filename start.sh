#!/bin/bash
# Builds the site and starts what it needs, each only when not already up:
# PostgreSQL (database webadmin), the mail sink, the SSO stand-in, fastcgi-mono-server4 and nginx.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
mkdir -p run
dotnet build src -v q -nologo
ln -sf Images/clientlogo.gif 'src/Mails\clientlogo.gif'

pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'webadmin'\"" | grep -q 1; then
    su postgres -c "psql -qc \"CREATE ROLE webadmin LOGIN PASSWORD 'webadmin'\" && createdb -O webadmin webadmin"
    PGPASSWORD=webadmin psql -h 127.0.0.1 -U webadmin -q -v ON_ERROR_STOP=1 -f db/webadmin.sql webadmin
fi

pgrep -f aiosmtpd >/dev/null || setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox run/mail >run/mail.log 2>&1 &
pgrep -f stubs/sso.py >/dev/null || setsid /usr/bin/python3 stubs/sso.py 127.0.0.1:8095 run/sso.json >run/sso.log 2>&1 &
pgrep -f fastcgi-mono-server4 >/dev/null || (cd src && setsid fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 >../run/mono.log 2>&1 &)
if ! pgrep -x nginx >/dev/null; then
    cat >/etc/nginx/sites-enabled/ft <<CONF
server {
    listen 127.0.0.1:8080;
    root $ROOT/src;
    location / {
        include /etc/nginx/fastcgi_params;
        fastcgi_param PATH_INFO "";
        fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        fastcgi_pass 127.0.0.1:9000;
    }
}
CONF
    nginx
fi
# wait until the site answers
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Login.aspx && exit 0; sleep 2; done
echo "the site did not answer" >&2; exit 1
