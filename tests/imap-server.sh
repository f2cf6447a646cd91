#!/usr/bin/env bash
# Runs a command beside a throwaway IMAP server: Debian's dovecot on 127.0.0.1, with its own
# config, users and maildirs in a temporary folder that is removed afterwards.
# Usage: bash tests/imap-server.sh <command> [args...]
# The command sees IMAP_PORT (10143 unless set) and the user IMAP_USER with IMAP_PASSWORD.
set -euo pipefail

export IMAP_PORT=${IMAP_PORT:-10143} IMAP_USER=tester IMAP_PASSWORD=secret
dir=$(mktemp -d)
chmod 755 "$dir"
mkdir -p "$dir/mail"
chown dovecot:dovecot "$dir/mail"
echo "$IMAP_USER:$IMAP_PASSWORD" > "$dir/passwd"

cat > "$dir/dovecot.conf" <<CONF
protocols = imap
listen = 127.0.0.1
base_dir = $dir/run
state_dir = $dir/state
log_path = $dir/dovecot.log
ssl = no
disable_plaintext_auth = no
first_valid_uid = 1
mail_location = maildir:$dir/mail/%u
passdb {
  driver = passwd-file
  args = scheme=PLAIN $dir/passwd
}
userdb {
  driver = static
  args = uid=dovecot gid=dovecot home=$dir/mail/%u
}
service imap-login {
  inet_listener imap {
    port = $IMAP_PORT
  }
  inet_listener imaps {
    port = 0
  }
}
CONF

stop() {
  kill "$(cat "$dir/run/master.pid" 2>/dev/null)" 2>/dev/null || true
  sleep 1
  rm -rf "$dir"
}
trap stop EXIT

dovecot -c "$dir/dovecot.conf"
for _ in $(seq 50); do
  (exec 3<>"/dev/tcp/127.0.0.1/$IMAP_PORT") 2>/dev/null && break
  sleep 0.2
done

"$@"
