#!/bin/sh
# Builds the whole solution and runs all tests under Mono (and Xvfb for the windows).
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1 || ! command -v xvfb-run >/dev/null 2>&1 || ! command -v openssl >/dev/null 2>&1; then
    SUDO=""
    [ "$(id -u)" -ne 0 ] && SUDO="sudo"
    $SUDO apt-get update
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y mono-complete xvfb openssl
fi
dotnet build Telvonex.slnx -c Debug
PACKAGES="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
export MONO_IOMAP=all
xvfb-run -a mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" bin/Debug/Telvonex.Tests.dll -noshadow "$@"
