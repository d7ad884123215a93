#!/bin/sh
# Serves ActivationService.asmx and RegistrationService.asmx at http://localhost:2033/ActivationService/
# (the URLs of Properties/Settings.Designer.cs) with fastcgi-mono-server4 behind nginx.
#   serve.sh start | stop
# SITE (default EasyLicense/site) is where the site is laid out: the vendor puts the packages
# ActivationPackage.epkg and Package.epkg into $SITE/App_Data. BIN (default the Debug build output)
# holds EasyLicense.dll and its System.Management stand-in.
HERE=$(cd "$(dirname "$0")" && pwd)
SITE=${SITE:-$HERE/../../site}
BIN=${BIN:-$HERE/../../bin/Debug/net48}
mkdir -p "$SITE/bin" "$SITE/App_Data" "$SITE/run"
SITE=$(cd "$SITE" && pwd)
RUN=$SITE/run
case "$1" in
start)
    cp "$HERE"/*.asmx "$SITE/" && cp "$BIN/EasyLicense.dll" "$BIN/System.Management.dll" "$SITE/bin/" || exit 1
    sed "s#@RUN@#$RUN#g" "$HERE/nginx.conf" > "$RUN/nginx.conf"
    rm -f "$RUN/fcgi.sock"
    fastcgi-mono-server4 --applications=/ActivationService:"$SITE" --socket=unix --filename="$RUN/fcgi.sock" > "$RUN/fcgi.log" 2>&1 &
    echo $! > "$RUN/fcgi.pid"
    nginx -c "$RUN/nginx.conf" 2>/dev/null || { kill "$(cat "$RUN/fcgi.pid")"; exit 1; }
    for i in $(seq 100); do
        [ -S "$RUN/fcgi.sock" ] && exit 0
        sleep 0.2
    done
    echo "fastcgi-mono-server4 did not start; see $RUN/fcgi.log" >&2
    exit 1
    ;;
stop)
    [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null
    [ -f "$RUN/fcgi.pid" ] && kill "$(cat "$RUN/fcgi.pid")" 2>/dev/null
    rm -f "$RUN/fcgi.pid"
    ;;
*)
    echo "usage: serve.sh start|stop" >&2
    exit 2
    ;;
esac
