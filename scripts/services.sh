#!/usr/bin/env bash
# Starts the services that local runs and tests need: Redis on 127.0.0.1:6379 and the
# stand-in SMTP server (stubs/smtp) on localhost:2525 with STARTTLS. Safe to run again.
set -e
cd "$(dirname "$0")/.."

SMTP_PORT="${SMTP_PORT:-2525}"
CA_FILE=/usr/local/share/ca-certificates/belmerel-smtp-localhost.crt

# Debian packages
if ! command -v redis-server >/dev/null || ! command -v openssl >/dev/null || ! command -v update-ca-certificates >/dev/null \
  || ! command -v ss >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y redis-server openssl ca-certificates iproute2
fi
command -v node >/dev/null || { echo "node (>= 20) is required" >&2; exit 1; }

# npm packages of the SMTP stand-in
if [ ! -d stubs/smtp/node_modules ]; then
  if [ -f stubs/smtp/package-lock.json ]; then npm ci --prefix stubs/smtp; else npm install --prefix stubs/smtp; fi
fi

# self-signed certificate for localhost, trusted system-wide (/etc/ssl/certs, which .NET uses)
if [ ! -f stubs/smtp/cert.pem ] || [ ! -f stubs/smtp/key.pem ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1,IP:::1" \
    -keyout stubs/smtp/key.pem -out stubs/smtp/cert.pem 2>/dev/null
  chmod 600 stubs/smtp/key.pem
fi
if ! cmp -s stubs/smtp/cert.pem "$CA_FILE"; then
  mkdir -p "$(dirname "$CA_FILE")"
  cp stubs/smtp/cert.pem "$CA_FILE"
  update-ca-certificates
fi

# Redis
if [ "$(redis-cli -h 127.0.0.1 ping 2>/dev/null)" != "PONG" ]; then
  mkdir -p /var/lib/redis
  redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --dir /var/lib/redis
  for _ in $(seq 50); do
    [ "$(redis-cli -h 127.0.0.1 ping 2>/dev/null)" = "PONG" ] && break
    sleep 0.2
  done
  [ "$(redis-cli -h 127.0.0.1 ping 2>/dev/null)" = "PONG" ] || { echo "redis did not start" >&2; exit 1; }
fi

# SMTP stand-in; the process that another checkout started on this port is stopped by its id, since
# its mail and certificate are that checkout's
smtp_up() { (exec 3<>"/dev/tcp/127.0.0.1/$SMTP_PORT") 2>/dev/null; }
if smtp_up && ! kill -0 "$(cat stubs/smtp/server.pid 2>/dev/null)" 2>/dev/null; then
  for pid in $(ss -Hltnp "sport = :$SMTP_PORT" | grep -o 'pid=[0-9]*' | cut -d= -f2 | sort -u); do
    kill "$pid" || true
  done
  for _ in $(seq 50); do smtp_up || break; sleep 0.2; done
fi
if ! smtp_up; then
  SMTP_PORT="$SMTP_PORT" setsid nohup node stubs/smtp/server.js > stubs/smtp/server.log 2>&1 < /dev/null &
  echo $! > stubs/smtp/server.pid
  for _ in $(seq 50); do smtp_up && break; sleep 0.2; done
  smtp_up || { echo "SMTP stand-in did not start:" >&2; cat stubs/smtp/server.log >&2; exit 1; }
fi
echo "services up: redis 127.0.0.1:6379, smtp localhost:$SMTP_PORT"
