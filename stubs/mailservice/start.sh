#!/bin/bash
# Starts the HTTPS stand-in for the WSMail mail web service (https://mailservice.example/WSMail/WSMail.svc)
# on port 443 so the program can send its release mail on this machine. Run as root. Idempotent.
#   - creates a self-signed cert/key for mailservice.example here if missing
#   - trusts it for Mono (cert-sync --user, i.e. for the user running this script)
#   - maps mailservice.example to 127.0.0.1 in /etc/hosts if not mapped yet
#   - starts mailservice.py in the background (log: mailservice.log, pid: mailservice.pid);
#     mails land in ./outbox unless MAIL_OUTBOX is set
# Stop it with: kill "$(cat stubs/mailservice/mailservice.pid)"
set -euo pipefail

DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
HOST=mailservice.example
PORT=443
CERT="$DIR/cert.pem"
KEY="$DIR/key.pem"
OUTBOX="${MAIL_OUTBOX:-$DIR/outbox}"

port_open() { timeout 1 bash -c "exec 3<>/dev/tcp/127.0.0.1/$PORT" 2>/dev/null; }

if [[ ! -s "$CERT" || ! -s "$KEY" ]]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 \
        -keyout "$KEY" -out "$CERT" \
        -subj "/CN=$HOST" -addext "subjectAltName=DNS:$HOST" 2>/dev/null
    echo "created self-signed certificate $CERT"
fi

if command -v cert-sync >/dev/null; then
    # cert-sync keeps an entry of the same subject from an earlier certificate; drop it first
    rm -f "$HOME/.config/.mono/new-certs/Trust/$(openssl x509 -noout -subject_hash -in "$CERT").0"
    cert-sync --quiet --user "$CERT" || echo "warning: cert-sync failed; Mono may not trust $CERT" >&2
else
    echo "warning: cert-sync not found (install mono-complete); Mono will not trust $CERT" >&2
fi

if ! grep -Eq "^[[:space:]]*[^#[:space:]]+[[:space:]]+([^#]*[[:space:]])?$HOST([[:space:]]|$)" /etc/hosts; then
    echo "127.0.0.1 $HOST" >> /etc/hosts
    echo "added '127.0.0.1 $HOST' to /etc/hosts"
fi

if port_open; then
    echo "port $PORT already answers; not starting another server"
    exit 0
fi

mkdir -p "$OUTBOX"
nohup python3 "$DIR/mailservice.py" --port "$PORT" --cert "$CERT" --key "$KEY" --outbox "$OUTBOX" \
    >> "$DIR/mailservice.log" 2>&1 < /dev/null &
echo $! > "$DIR/mailservice.pid"

for _ in $(seq 1 50); do
    if port_open; then
        echo "mail stand-in running (pid $(cat "$DIR/mailservice.pid")) on https://$HOST:$PORT, outbox $OUTBOX"
        exit 0
    fi
    if ! kill -0 "$(cat "$DIR/mailservice.pid")" 2>/dev/null; then break; fi
    sleep 0.2
done
echo "error: mail stand-in did not come up on port $PORT; see $DIR/mailservice.log" >&2
tail -n 20 "$DIR/mailservice.log" >&2 || true
exit 1
