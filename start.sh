#!/usr/bin/env bash
# Starts TEST4: the SQL Server stand-in with tox_99, the eems/eipms TranToxic stand-ins and the pages,
# served by fastcgi-mono-server4 behind nginx on http://127.0.0.1:8080/WebForm1.aspx, until Ctrl-C.
# TOX99_DB names the SQLite file of tox_99 (a new file gets the schema), EEMS_DATA / EIPMS_DATA the
# stand-ins' record files (default: stubs/TranToxic/App_Data/eems.xml, eipms.xml).
set -e
cd "$(dirname "$0")"
root=$(pwd)
mkdir -p run
{ dotnet build -v q -nologo src/TEST4.csproj && dotnet build -v q -nologo stubs/SqlServer/SqlServer.csproj; } >run/build.log ||
    { cat run/build.log; exit 1; }
pids=()
stop() { trap - INT TERM EXIT; kill "${pids[@]}" 2>/dev/null; wait; }
trap stop INT TERM EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "${TOX99_DB:-$root/run/tox_99.db}" src/App_Data/tox_99.sql >run/sqlserver.log 2>&1 &
pids+=($!)
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9090 >run/pages.log 2>&1 &
pids+=($!)
fastcgi-mono-server4 /applications=/:"$root/stubs/TranToxic" /socket=tcp:127.0.0.1:9091 >run/trantoxic.log 2>&1 &
pids+=($!)
nginx -p "$root/" -c nginx.conf -e run/nginx-error.log -g 'daemon off;' &
pids+=($!)
echo "TEST4: http://127.0.0.1:8080/WebForm1.aspx (Ctrl-C stops it)"
wait -n
