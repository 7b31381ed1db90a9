#!/bin/bash
# Builds the suite, lays the built parts out in the install layout (as 009's installer lays them
# out) under layout/Garronia, and starts the program's start there under mono:
#   ./start.sh teacher|child [startup | startupAuthenticate <auth>]
# The stand-in school server (GARRONIA_HTTP_HOST_NAME of the env files) runs while it does.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Garronia.slnx -nologo -v q >/dev/null
out=bin/Debug/net48
G=layout/Garronia
rm -rf "$G"
mkdir -p "$G"/{OkuLink,AppUpdate,middle,RequiredComponentStarter}
# DaldeZa\DaldeZa.exe with its garronia.env (WPF: it cannot start under mono)
cp -r 006_DaldeZa/$out "$G/DaldeZa"
# the digital-board mirroring tool's stand-in beside the install, DaldeZa's DigitalBoardMirrorAppDir pointing at it
rm -rf layout/mirrorApp
cp -r stubs/MirrorApp/$out layout/mirrorApp
sed -i "s|<value>.*mirrorApp.*</value>|<value>$PWD/layout/mirrorApp/</value>|" "$G/DaldeZa/DaldeZa.exe.config"
cp -r 004_StartManager/$out "$G/StartManager"
cp -r 013_SettingTool/$out "$G/SettingTool"
for mode in teacher child; do
    cp -r 007_GarroniaPortal/$out "$G/GarroniaPortal_$mode"
    cp 007_GarroniaPortal/env/$mode/garronia.env 007_GarroniaPortal/src/UpdaterExecuter/$out/UpdaterExecuter.exe* "$G/GarroniaPortal_$mode/"
done
# OkuLink (WPF: laid out, cannot start under mono) beside the installer's scripts
cp -r 008_OkuLink/$out/. "$G/OkuLink/"
cp -r 009_okulinkRegister/Garronia/. "$G/"

stubs/chrome/register-chrome.sh
mono stubs/SchoolServer/$out/SchoolServer.exe 18080 &
server=$!
trap 'kill $server' EXIT

cd "$G/StartManager"
MONO_IOMAP=all mono StartManager.exe "$@"
