#!/usr/bin/env bash
# Sets up the local MariaDB for ValreVio (Debian 12, run as root; safe to run again):
# installs mariadb-server if missing, starts it, creates the databases valrevio (MAIN)
# and valrevio_app (APP) and the App.config user valrevio/valrevio, loads db/schema.sql.
set -euo pipefail

SQL_MODE='STRICT_TRANS_TABLES,ERROR_FOR_DIVISION_BY_ZERO,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION'
DB_USER='valrevio'
DB_PASS='valrevio'
SCHEMA="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)/schema.sql"
export DEBIAN_FRONTEND=noninteractive
export PATH="$PATH:/usr/sbin:/sbin"

if [ "$(id -u)" -ne 0 ]; then
    echo "setup.sh: run as root" >&2
    exit 1
fi

# 1. Install the server when neither mariadbd nor mysqld exists.
if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1; then
    echo "Installing mariadb-server ..."
    log="$(mktemp)"
    if ! { apt-get update -qq && apt-get install -y -qq --no-install-recommends mariadb-server mariadb-client; } >"$log" 2>&1; then
        cat "$log" >&2
        exit 1
    fi
    rm -f "$log"
fi

CLIENT="$(command -v mariadb || command -v mysql)"
ADMIN="$(command -v mariadb-admin || command -v mysqladmin)"

# 2. Keep the sql_mode across restarts (the 10.11 default, stated explicitly).
if [ -d /etc/mysql/mariadb.conf.d ]; then
    printf '[mysqld]\nsql_mode = %s\n' "$SQL_MODE" > /etc/mysql/mariadb.conf.d/99-valrevio.cnf
fi

# 3. Start it unless it already answers, then wait until it does.
if ! "$ADMIN" --silent ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || service mysql start >/dev/null 2>&1 || true
fi
for _ in $(seq 1 60); do
    "$ADMIN" --silent ping >/dev/null 2>&1 && break
    sleep 1
done
if ! "$ADMIN" --silent ping >/dev/null 2>&1; then
    echo "setup.sh: MariaDB does not answer" >&2
    exit 1
fi

# 4. Databases, user, schema, sql_mode (root connects through the unix socket).
"$CLIENT" --default-character-set=utf8mb4 <<SQL
SET GLOBAL sql_mode = '$SQL_MODE';
CREATE DATABASE IF NOT EXISTS valrevio DEFAULT CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS valrevio_app DEFAULT CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASS';
CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASS';
ALTER USER '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASS';
ALTER USER '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASS';
GRANT ALL PRIVILEGES ON valrevio.* TO '$DB_USER'@'localhost', '$DB_USER'@'127.0.0.1';
GRANT ALL PRIVILEGES ON valrevio_app.* TO '$DB_USER'@'localhost', '$DB_USER'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL

"$CLIENT" --default-character-set=utf8mb4 < "$SCHEMA"

echo "MariaDB ready: databases valrevio, valrevio_app; user $DB_USER on 127.0.0.1:3306"
