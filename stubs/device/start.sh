#!/usr/bin/env bash
# Stand-in for the phone's screen and touch input: builds, starts the portal stand-in unless one answers, runs the device.
root="$(cd "$(dirname "$0")/../.." && pwd)"
url="http://127.0.0.1:56637/GetSettings?appVersion=1.0"
for project in voterportal/VoterPortal device/Device; do
    out="$(dotnet build "$root/stubs/$project.csproj" -nologo -v q </dev/null 2>&1)" || { echo "$out" >&2; exit 1; }
done
if ! curl -sf "$url" >/dev/null; then
    dotnet "$root/stubs/voterportal/bin/Debug/net10.0/VoterPortal.dll" </dev/null >&2 &
    trap "kill $! 2>/dev/null" EXIT
    for i in $(seq 60); do curl -sf "$url" >/dev/null && break; sleep 0.5; done
fi
dotnet "$root/stubs/device/bin/Debug/net10.0/Device.dll"
