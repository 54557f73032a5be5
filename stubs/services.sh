#!/usr/bin/env bash
# Stand-ins for the company's servers, sourced by start.sh and test.sh:
# PostgreSQL 15 (Debian) for the database servers, aiosmtpd (Debian) for the mail server.
# Each is installed when missing and started when not running.

apt_install() { # package...
  [ "$(id -u)" = 0 ] || { echo "services: run as root to install $*" >&2; return 1; }
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "$@" >/dev/null
}

start_postgres() {
  command -v pg_lsclusters >/dev/null || apt_install postgresql || return 1
  local version
  version=$(pg_lsclusters -h | awk 'NR==1 {print $1}')
  [ -n "$version" ] || { echo "services: no PostgreSQL cluster" >&2; return 1; }
  if ! su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1; then
    # Lock files left by a postmaster that no longer runs (their pid may now be another process's) block the start.
    local lock pid
    for lock in /var/run/postgresql/.s.PGSQL.*.lock "$(pg_lsclusters -h | awk 'NR==1 {print $6}')/postmaster.pid"; do
      [ -f "$lock" ] || continue
      pid=$(head -1 "$lock")
      [ "$(cat /proc/"$pid"/comm 2>/dev/null)" = postgres ] || rm -f "$lock" "${lock%.lock}"
    done
    pg_ctlcluster "$version" main start || return 1
  fi
  for _ in $(seq 30); do
    su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1 && break
    sleep 1
  done
  su postgres -c "psql -qc \"alter role postgres password 'postgres'\"" >/dev/null
}

start_smtp() { # port
  local port=${1:-2525}
  /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || apt_install python3-aiosmtpd || return 1
  (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && return 0
  nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:"$port" >/tmp/prinovel-smtp.log 2>&1 &
  for _ in $(seq 20); do
    (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && return 0
    sleep 0.5
  done
  echo "services: SMTP stand-in did not start" >&2
  return 1
}
