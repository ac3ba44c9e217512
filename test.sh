#!/usr/bin/env bash
# Builds every part and runs every test project under Mono; exits non-zero when either fails.
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Build.slnx -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The GM tool's tests need an X display.
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -nolisten tcp >/dev/null 2>&1 &
  xvfb=$!
  trap 'kill $xvfb' EXIT
  export DISPLAY=:99
  sleep 1
fi
mono "$runner" tests/*/bin/Debug/net48/*.Tests.dll
