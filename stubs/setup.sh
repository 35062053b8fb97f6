# Sourced from the root: installs and starts the stand-ins, and Kerberos for SSPI.
p="mono-complete xvfb krb5-kdc krb5-admin-server krb5-user unixodbc-dev"
dpkg -s $p >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $p; }
K=/tmp/wizard
export KRB5_CONFIG=$K/krb5.conf KRB5_KDC_PROFILE=$K/krb5.conf ODBCSYSINI=$K
if [ ! -e $K/db ]; then
  mkdir -p $K
  printf '[libdefaults]\ndefault_realm=WIZARD.TEST\n[realms]\nWIZARD.TEST={\nkdc=127.0.0.1\ndatabase_name=%s/db\nkey_stash_file=%s/stash\n}\n' $K $K >$KRB5_CONFIG
  kdb5_util create -s -P $RANDOM$RANDOM
  for u in $(id -un) MSSQLSvc/localhost; do kadmin.local -q "addprinc -pw wizard $u"; done
fi
pgrep -x krb5kdc >/dev/null || krb5kdc
echo wizard | kinit $(id -un)
gcc -shared -fPIC -o stubs/libdbase.so stubs/dbase.c
printf '[Microsoft dBASE Driver (*.dbf)]\nDriver=%s/stubs/libdbase.so\n' "$PWD" >$K/odbcinst.ini
pkill -f stubs/sqlserver.py && sleep 1
python3 stubs/sqlserver.py tests/Sales.sql &>$K/sqlserver.log &
