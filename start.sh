#!/usr/bin/env bash
# Builds Obmevo, lays it out as on the box (the program in /.Disk2/Prog, the dossiers in
# /.Disk2/Base), makes the USB key stand-in /.Disk4 (a hidden folder without write bits, which
# Mono reports ReadOnly and Hidden, as the box's key) with a fresh sample package when it holds
# none, and starts the program under Mono (under Xvfb where there is no display).
#   --reset       removes the dossiers and the key's files first
#   --no-package  puts no sample package on the key
#   --no-key      starts with the key unplugged (no /.Disk4)
set -euo pipefail
cd "$(dirname "$0")"
reset=0; package=1; key=1
for arg in "$@"; do
    case "$arg" in
        --reset) reset=1 ;;
        --no-package) package=0 ;;
        --no-key) key=0 ;;
        *) echo "usage: $0 [--reset] [--no-package] [--no-key]" >&2; exit 2 ;;
    esac
done

dotnet build 001_Obmevo/Obmevo.csproj -nologo -v q -o /.Disk2/Prog

if [ "$reset" = 1 ]; then
    rm -rf /.Disk2/Base
    if [ -d /.Disk4 ]; then chmod 755 /.Disk4; rm -rf /.Disk4; fi
fi
if [ "$key" = 1 ]; then
    mkdir -p /.Disk4 && chmod 755 /.Disk4
    mkdir -p /.Disk4/GPSYNC/FPROD /.Disk4/GPSYNC/INTERV /.Disk4/GPSYNC/BDD /.Disk4/GPSYNC/Rescue
    if [ "$package" = 1 ] && ! ls /.Disk4/GPSYNC/FPROD/*.pbf >/dev/null 2>&1; then
        python3 stubs/package/make_pbf.py /.Disk4/GPSYNC/FPROD
    fi
    chmod 555 /.Disk4
elif [ -d /.Disk4 ]; then
    chmod 755 /.Disk4; rm -rf /.Disk4
fi

export MONO_IOMAP=all MONO_BROWSER_ENGINE=webkit LANG=fr_FR.UTF-8
if [ -n "${DISPLAY:-}" ]; then
    exec mono /.Disk2/Prog/Obmevo.exe
else
    exec xvfb-run -a -s "-screen 0 1024x600x24" mono /.Disk2/Prog/Obmevo.exe
fi
