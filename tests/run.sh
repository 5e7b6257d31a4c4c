#!/usr/bin/env bash
# Builds the program, its tests and the pty shim, then runs the tests under Xvfb and Mono in a
# fresh HOME, so that Mono's registry under $HOME/.mono is the tests' own.
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyshim/ptyshim.so stubs/ptyshim/ptyshim.c -ldl
dotnet build tests
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The sidetone plays into ALSA's null device.
export HOME="$(mktemp -d)"
echo 'pcm.!default { type null }' > "$HOME/.asoundrc"
MONO_IOMAP=all xvfb-run -a env LD_PRELOAD="$PWD/stubs/ptyshim/ptyshim.so" \
    mono "$runner" tests/bin/Debug/net48/FlexButtons.Tests.dll
