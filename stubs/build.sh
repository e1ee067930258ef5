#!/bin/sh
# Builds the stand-in for the Windows HID stack (winhid.c) into stubs/bin.
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -Wall $(pkg-config --cflags mono-2) -o bin/libhid.so winhid.c -lutil -lpthread
ln -sf libhid.so bin/libsetupapi.so
ln -sf libhid.so bin/libkernel32.so
