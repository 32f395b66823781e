#!/usr/bin/env bash
# Builds the solution and runs every test under Mono inside Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
make -s -C stubs
dotnet build TPMSConfigUtility.sln -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
LD_PRELOAD="$PWD/stubs/ptyioctl.so" xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none | tee /tmp/xunit.out
rc=${PIPESTATUS[0]}
set -e
# the summary in the plain form: N passed, N failed
awk '/Tests  Total:/ { gsub(",", ""); t=$3; e=$5; f=$7; s=$9; printf "%d passed, %d failed, %d skipped\n", t-e-f-s, e+f, s }' /tmp/xunit.out
exit $rc
