#!/bin/sh
# Registers chrome.exe beside this script (the chromium wrapper) as "Google Chrome" in mono's
# registry, HKLM\SOFTWARE\Clients\StartMenuInternet, where GarroniaPortal's BrowserManager finds it,
# and adds the user's Internet Settings key (proxy settings) that Windows always has and the portal reads.
# Usage: register-chrome.sh [mono machine registry folder; default $MONO_REGISTRY_PATH or /etc/mono/registry]
#                           [mono user registry folder; default $HOME/.mono/registry]
set -e
registry="${1:-${MONO_REGISTRY_PATH:-/etc/mono/registry}}"
chrome="$(cd "$(dirname "$0")" && pwd)/chrome.exe"
key="$registry/LocalMachine/software/clients/startmenuinternet/google chrome"
mkdir -p "$key/shell/open/command"
printf '<values>\n<value name=""\ntype="string">Google Chrome</value>\n</values>\n' > "$key/values.xml"
printf '<values>\n<value name=""\ntype="string">"%s"</value>\n</values>\n' "$chrome" > "$key/shell/open/command/values.xml"
mkdir -p "${2:-$HOME/.mono/registry}/CurrentUser/software/microsoft/windows/currentversion/internet settings"
