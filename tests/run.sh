#!/usr/bin/env bash
# Installs what the build and the tests need (Mono, Xvfb and libgdiplus from Debian's packages,
# the rest from NuGet), builds the library, the stand-in server, the example and the tests, and
# runs the tests under Mono inside Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || [ ! -d /usr/lib/mono/4.5/Facades ]; then
  SUDO=$([ "$(id -u)" = 0 ] || echo sudo)
  $SUDO apt-get update
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y --no-install-recommends \
    mono-runtime mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb xauth
fi
dotnet build tests/XNetSocketClient.Tests.csproj
dotnet build example/Example.csproj
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/XNetSocketClient.Tests.dll
