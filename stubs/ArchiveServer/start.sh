#!/bin/sh
# Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
# usage: start.sh PORT ARCHIVE_DIR user=password [user=password ...]   (build the project first)
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
if [ $# -lt 2 ]; then
    echo "usage: $0 PORT ARCHIVE_DIR user=password [user=password ...]" >&2
    exit 2
fi
PORT="$1"
ARCHIVE="$2"
shift 2
"$HERE/make-cert.sh" "$PORT"
for a in "$@"; do
    set -- "$@" --account "$a"
    shift
done
MONO_IOMAP=all exec mono "$HERE/bin/Debug/net48/ArchiveServer.exe" --port "$PORT" --archive "$ARCHIVE" "$@"
