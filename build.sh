#!/usr/bin/env bash
# Builds the three libraries and runs every test:   bash build.sh
# Builds and runs the example program:              bash build.sh example
# Installs mono-devel and mariadb-server when they are missing, starts MariaDB on 127.0.0.1 and
# loads the audit log schema (OblaVo.Bacchus/sql/schema.sql).
set -euo pipefail
cd "$(dirname "$0")"

# The database and account that the app.config files of the tests and the example name.
DB=oblavo_audit
DB_USER=oblavo
DB_PASSWORD=oblavo
SUDO=""
if [ "$(id -u)" -ne 0 ]; then SUDO=sudo; fi

install_missing() {
  local missing=()
  command -v mono >/dev/null || missing+=(mono-devel)
  [ -x /usr/sbin/mariadbd ] || missing+=(mariadb-server)
  if [ ${#missing[@]} -gt 0 ]; then
    $SUDO apt-get update
    $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
  fi
}

start_database() {
  if ! $SUDO mysqladmin ping --silent 2>/dev/null; then
    $SUDO service mariadb start || ($SUDO mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
    for _ in $(seq 60); do
      $SUDO mysqladmin ping --silent 2>/dev/null && break
      sleep 1
    done
  fi
}

# $1 = fresh: drop the database first; otherwise load the schema only when it is not there yet.
load_schema() {
  if [ "$1" = fresh ]; then
    $SUDO mysql -uroot -e "DROP DATABASE IF EXISTS $DB"
  fi
  $SUDO mysql -uroot -e "CREATE DATABASE IF NOT EXISTS $DB;
    CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
    CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
    GRANT ALL ON $DB.* TO '$DB_USER'@'localhost';
    GRANT ALL ON $DB.* TO '$DB_USER'@'127.0.0.1';"
  if [ -z "$($SUDO mysql -uroot -N -e "SHOW TABLES FROM $DB LIKE 'LogEntries'")" ]; then
    mysql -h127.0.0.1 -u"$DB_USER" -p"$DB_PASSWORD" "$DB" < OblaVo.Bacchus/sql/schema.sql
  fi
}

install_missing
start_database

if [ "${1:-}" = example ]; then
  load_schema keep
  dotnet build examples/OblaVo.Example/OblaVo.Example.csproj -c Release
  cd examples/OblaVo.Example/bin/Release/net48
  mono OblaVo.Example.exe
else
  load_schema fresh
  dotnet build OblaVo.slnx -c Release
  PACKAGES="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
  mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/OblaVo.Tests/bin/Release/net48/OblaVo.Tests.dll -noshadow -parallel none
fi
