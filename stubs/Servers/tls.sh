#!/usr/bin/env bash
# Stand-in servers: a local certificate authority and a certificate for mail.example (the Exchange
# Web Services host the toolbar connects to), made once under $SERVERS_RUN/tls; the authority is
# trusted by the system and by Mono (update-ca-certificates, cert-sync). Needs root.
set -e
run=${SERVERS_RUN:-/tmp/lyncplus-servers}
tls="$run/tls"
mkdir -p "$tls"
cd "$tls"
if [ ! -f mail.example.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=LyncPlus stand-in CA" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
    -keyout ca.key -out ca.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=mail.example" -keyout mail.example.key -out mail.example.csr 2>/dev/null
  printf 'subjectAltName=DNS:mail.example\nextendedKeyUsage=serverAuth\n' > ext.cnf
  openssl x509 -req -in mail.example.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 30 -extfile ext.cnf -out mail.example.crt 2>/dev/null
fi
if ! cmp -s ca.crt /usr/local/share/ca-certificates/lyncplus-stand-in-ca.crt; then
  cp ca.crt /usr/local/share/ca-certificates/lyncplus-stand-in-ca.crt
  update-ca-certificates >/dev/null 2>&1
  cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1
fi
echo "tls: mail.example certificate in $tls, authority trusted"
