#!/usr/bin/env bash
# The start command: builds, starts the store's web API stand-in on a free loopback port and runs the app's host
# in the foreground (commands from the keyboard or a pipe; arguments are launch extras, e.g. Notification=<json>).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
log=$(mktemp)
server= tailer=
trap 'kill $server $tailer 2>/dev/null; rm -f "$log"' EXIT
for p in EtailerServer/EtailerServer.csproj AndroidHost/AndroidHost.csproj; do
  dotnet build "$here/$p" -nologo -v q -clp:ErrorsOnly >"$log" 2>&1 || { cat "$log" >&2; exit 1; }
done
dotnet "$here/EtailerServer/bin/Debug/net10.0/EtailerServer.dll" >"$log" 2>&1 &
server=$!
until url=$(grep -m1 -o 'http://[^ ]*' "$log"); do
  kill -0 $server 2>/dev/null || { cat "$log" >&2; exit 1; }
  sleep 0.2
done
tail -n +2 -f "$log" >&2 &
tailer=$!
echo "[server $url]" >&2
ETAILER_REST_URL=$url dotnet "$here/AndroidHost/bin/Debug/net10.0/AndroidHost.dll" "$@"
