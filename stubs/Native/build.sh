#!/bin/sh
# Builds the native plug-in stand-ins into stubs/Native/build/lib (needs cmake, a C compiler,
# libturbojpeg0-dev and zlib1g-dev).
set -e
cd "$(dirname "$0")"
cmake -S . -B build -DCMAKE_BUILD_TYPE=Release >/dev/null
cmake --build build
