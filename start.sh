#!/usr/bin/env bash
# Start command: the example host (example/) on a batch file, default example/batch.xml, for one
# station or validation function. A validate run gets the SQL Server stand-in with the example
# dictionary rows on the port the shipped config names, stopped at the end. FilePortal works on a
# copy of example/portal, as it moves the batch XML.
#   ./start.sh [BATCH.xml] FilePortal|PageOCR|FormID|Processing|Tile|Completion
#   ./start.sh [BATCH.xml] validate FUNCTION FIELD [TIMES]
#   ./start.sh [BATCH.xml] group GROUP
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
bin=$root/example/bin/Debug/net48
sqlserver=$root/stubs/SqlServer/bin/Debug/net48/SqlServer.exe
export MONO_IOMAP=all
batch=$root/example/batch.xml
if [[ "${1:-}" == *.xml ]]; then batch=$(realpath "$1"); shift; fi
if [ ! -f "$bin/Example.exe" ] || [ ! -f "$sqlserver" ]; then
  dotnet build "$root/CALLAREL.slnx" -nologo -v q >/dev/null
fi
work=$(mktemp -d)
sql=
trap '[ -n "$sql" ] && kill $sql 2>/dev/null; rm -rf "$work"' EXIT
cp -r "$root/example/portal" "$work/"
mkdir -p "$work/portal/XML"
if [ "${1:-}" = validate ]; then
  port=$(grep -o '127\.0\.0\.1,[0-9]*' "$bin/CALLARELConfig.Alvenix.config" | head -n 1 | cut -d, -f2)
  mono "$sqlserver" "$port" :memory: "$bin/DictionaryDatabase.sql" "$root"/example/dictionary/*.csv > "$work/sqlserver.log" 2>&1 &
  sql=$!
  for _ in $(seq 100); do grep -q listening "$work/sqlserver.log" && break; sleep 0.1; done
  grep -q listening "$work/sqlserver.log" || { cat "$work/sqlserver.log" >&2; exit 1; }
fi
cd "$work"
mono "$bin/Example.exe" "$batch" "$@"
