#!/bin/bash
# Builds every part of the suite and runs all tests (xunit, net48) under mono inside Xvfb, one test
# project after the other (they share the display and some process names).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Garronia.slnx
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test Garronia.slnx --no-build -m:1
