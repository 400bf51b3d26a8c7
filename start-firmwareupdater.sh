#!/bin/bash
# Starts what the FirmwareUpdater talks to: PatternLibrary (start-patternlibrary.sh) and the update
# server stand-in (stubs/updateserver, served by python3 -m http.server on 127.0.0.1:8091); builds
# the updater and opens its window under Mono, with the hoop's stand-in programs (stubs/hoop:
# DFU-programmer.exe, format.com) on PATH. Without a display it starts Xvfb on :99 first
# (screenshot: DISPLAY=:99 import -window root shot.png). The updater runs in its output folder,
# where it writes the update list, the firmware files and its driver folders.
set -e
cd "$(dirname "$0")"
RUN=${PATTERNLIBRARY_RUN:-/tmp/patternlibrary}
export PATH="$PWD/stubs/hoop:$PATH"

if ! { [ -f "$RUN/fastcgi.pid" ] && kill -0 "$(cat "$RUN/fastcgi.pid")" 2> /dev/null; }; then
    ./start-patternlibrary.sh
fi
python3 -m http.server --bind 127.0.0.1 8091 --directory stubs/updateserver > "$RUN/updateserver.log" 2>&1 &
echo $! > "$RUN/updateserver.pid"
if [ -z "$DISPLAY" ]; then
    Xvfb :99 -screen 0 1024x768x24 > "$RUN/xvfb.log" 2>&1 &
    echo $! > "$RUN/xvfb.pid"
    export DISPLAY=:99
fi

dotnet build FirmwareUpdate/src -nologo -v q
cd FirmwareUpdate/src/bin/Debug/net48
echo "FirmwareUpdater on display $DISPLAY"
exec mono FirmwareUpdate.exe
