#!/usr/bin/env bash
# Sets up FlowCalc's gas database on this machine: installs MariaDB from Debian where it is missing,
# starts it, creates the database and its user and loads gas.sql. The names match FlowCalc's
# default settings (server localhost, database va5xx, user flowcalc).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
db=va5xx
user=flowcalc
password=flowcalc

if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mysqladmin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld 2>/dev/null || true
    (mysqld_safe --user=mysql >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do
        mysqladmin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb -uroot <<SQL
CREATE DATABASE IF NOT EXISTS $db;
CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$password';
CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$password';
GRANT SELECT ON $db.* TO '$user'@'localhost';
GRANT SELECT ON $db.* TO '$user'@'127.0.0.1';
SQL
mariadb -uroot "$db" < "$here/gas.sql"
