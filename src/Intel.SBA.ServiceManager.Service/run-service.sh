#!/usr/bin/env bash
# Builds and starts the service here: mono-service (in the foreground) inside xvfb-run, with Mono's
# file registry seeded with the keys of Windows that the service reads, Mono's local event log, and
# the stand-ins of stubs/ (firmware, tasks and update feed state in $SBA_STATE/stubs).
# Stop: Ctrl+C, or kill -TERM "$(cat "$SBA_STATE/service.lock")".
set -euo pipefail
cd "$(dirname "$0")/../.."
export SBA_STATE="${SBA_STATE:-/tmp/sba-service}"
dotnet build src/Intel.SBA.ServiceManager.Service/IntelSBAServiceManagerService.csproj -o "$SBA_STATE/bin" -v q -nologo
seed() { # seed <key path under HKLM, lower case> <values.xml content>
    mkdir -p "$SBA_STATE/registry/LocalMachine/$1"
    [ -e "$SBA_STATE/registry/LocalMachine/$1/values.xml" ] || printf '<values>%s</values>\n' "$2" > "$SBA_STATE/registry/LocalMachine/$1/values.xml"
}
seed "software/microsoft/windows/currentversion/setup/state" '<value name="ImageState" type="string">IMAGE_STATE_COMPLETE</value>'
seed "software/microsoft/windows nt/currentversion" '<value name="CurrentMajorVersionNumber" type="int">10</value><value name="CurrentVersion" type="string">6.3</value>'
seed "software/microsoft/windows/currentversion/run" ''
seed "software/intel/sba" '' # the product's key (RegistryInterface), empty, as its installer creates it
mkdir -p "$SBA_STATE/eventlog" "$SBA_STATE/stubs"
export MONO_REGISTRY_PATH="$SBA_STATE/registry" MONO_EVENTLOG_TYPE="local:$SBA_STATE/eventlog"
export SBA_STUB_STATE="$SBA_STATE/stubs" SBA_UPDATE_FEED="$SBA_STATE/update-feed" LD_LIBRARY_PATH="$SBA_STATE/bin"
exec xvfb-run -a mono-service --no-daemon -l:"$SBA_STATE/service.lock" -d:"$SBA_STATE/bin" "$SBA_STATE/bin/Intel.SBA.ServiceManager.Service.exe"
