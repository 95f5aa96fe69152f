#!/usr/bin/env bash
# Installs what is missing (Debian's Mono, Xvfb, xauth, libgdiplus, mariadb-server), starts
# MariaDB with the test database and user and a virtual display, then builds and runs all
# tests ("./run.sh" or "./run.sh test") or the example program ("./run.sh example").
set -eu
cd "$(dirname "$0")"
sudo=$([ "$(id -u)" = 0 ] || echo sudo)

missing=""
for package in mono-complete xvfb xauth libgdiplus mariadb-server; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    $sudo apt-get update -q
    $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends $missing
fi

$sudo mariadb-admin ping >/dev/null 2>&1 || $sudo service mariadb start
$sudo mariadb -e "CREATE DATABASE IF NOT EXISTS aux_ds_test; CREATE USER IF NOT EXISTS 'aux_ds'@'localhost' IDENTIFIED BY 'aux_ds'; GRANT ALL ON aux_ds_test.* TO 'aux_ds'@'localhost';"

# The tests, and the example when there is no display, run under their own virtual display.
display=$([ -n "${DISPLAY:-}" ] || echo "xvfb-run -a")
# META_Logger's default file path is built with a backslash.
export MONO_IOMAP=all

case "${1:-test}" in
    test)
        xvfb-run -a dotnet test tests
        ;;
    example)
        dotnet build example
        $display mono example/bin/Debug/net48/Aux_DS_Example.exe "${AUX_DS_TEST_DB:-Server=localhost;Database=aux_ds_test;Uid=aux_ds;Pwd=aux_ds;SslMode=Disabled}"
        ;;
esac
