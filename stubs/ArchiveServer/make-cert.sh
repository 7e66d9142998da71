#!/bin/sh
# Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
# Creates the HttpListener certificate for PORT (once) and trusts it for the current user.
# usage: make-cert.sh PORT
set -e
PORT="$1"
case "$PORT" in
    ''|*[!0-9]*) echo "usage: $0 PORT" >&2; exit 2 ;;
esac
DIR="$HOME/.config/.mono/httplistener"
mkdir -p "$DIR"
cd "$DIR"
if [ ! -f "$PORT.cer" ] || [ ! -f "$PORT.pvk" ]; then
    rm -f "$PORT.cer" "$PORT.pvk"
    makecert -r -n "CN=localhost" -sv "$PORT.pvk" "$PORT.cer" < /dev/null > /dev/null
fi
PEM=$(mktemp /tmp/archive-server-cert.XXXXXX)
trap 'rm -f "$PEM"' EXIT
openssl x509 -inform der -in "$PORT.cer" -out "$PEM"
cert-sync --quiet --user "$PEM" > /dev/null
