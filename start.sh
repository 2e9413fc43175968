#!/bin/bash
# Builds and starts DataScanner with its stand-ins: the DataDirector server stand-in on
# 127.0.0.1:8080 (results under ./run/server) and the scanner stand-in, whose feeder
# (./run/feeder) holds answer sheets printed by the server stand-in for exam 7.
# Sign in as teacher / secret; the first start asks for the connection: http, 127.0.0.1, 8080, demo.
cd "$(dirname "$0")"
dotnet build DataScanner.slnx -nologo -v q >/dev/null || exit 1
export MONO_IOMAP=all
run="$PWD/run"; mkdir -p "$run/server"
server=stubs/DataDirectorServer/bin/Debug/DataDirectorServer.exe
if [ ! -d "$run/feeder" ]; then
  mono $server print 7 "$run/feeder" 123 2 A "1001=A/B/C/D/A/B/T/F/C/42" "1002=A//C/D/A/B/T/F/C/07" "1003=AB/B/C/D/A/B/T/F/C/15" "9999=A/B/C/D/A/B/T/F/C/11" >/dev/null
fi
export DATASCANNER_FEEDER="${DATASCANNER_FEEDER:-$run/feeder}"
mono $server serve 8080 "$run/server" & server_pid=$!
trap 'kill $server_pid 2>/dev/null' EXIT
cd DataScanner/bin/Debug && mono DataScanner.exe
