#!/usr/bin/env bash
# Builds every project and runs all tests under Mono, with an X display (Xvfb) for the Windows Forms parts.
set -e
cd "$(dirname "$0")"
dotnet build MailMigrationWizard.sln -nologo -v q
export MONO_IOMAP=all
# The tests get a home of their own: nothing an earlier run left (Mono's file dialog folder, licence records) reaches them.
HOME="$(mktemp -d)" xvfb-run -a mono tests/bin/Debug/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll -noappdomain "$@"
