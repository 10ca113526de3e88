#!/usr/bin/env bash
# The test command: loads the schema and sample data afresh, builds and starts the host (service and
# processor stand-ins), then runs the xunit tests on Mono.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/db/setup.sh"
bash "$root/scripts/start.sh"
dotnet test "$root/tests/AdvancedPaymentAuthorization.Tests/AdvancedPaymentAuthorization.Tests.csproj" -nologo
