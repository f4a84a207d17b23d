#!/usr/bin/env bash
# The README's test command: builds the library and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet test tests
