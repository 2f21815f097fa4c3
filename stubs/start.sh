#!/bin/bash
# Starts the cleaner under Mono in the stand-in Windows environment, from its output folder.
. "$(dirname "$0")/windows-env.sh"
cd "$(dirname "$0")/../Cleaner.Win/bin/Debug/net48" && exec mono Cleaner.exe "$@"
