#!/usr/bin/env bash
# Stand-in for the issuer's e-CNPJ certificate: makes a throwaway self-signed certificate whose subject
# holds the test CNPJ and installs it, with its private key, in the current user's personal store (Mono).
set -eu
cnpj=11222333000181
if certmgr -list -c My 2>/dev/null | grep -q "$cnpj"; then
	exit 0
fi
dir=$(mktemp -d)
trap 'rm -rf "$dir"' EXIT
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=EMPRESA TESTE LTDA:$cnpj" \
	-keyout "$dir/chave.pem" -out "$dir/cert.pem" 2>/dev/null
openssl pkcs12 -export -in "$dir/cert.pem" -inkey "$dir/chave.pem" -out "$dir/cert.pfx" -passout pass:teste \
	-certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
openssl x509 -in "$dir/cert.pem" -outform DER -out "$dir/cert.cer"
certmgr -importKey -c -p teste My "$dir/cert.pfx" >/dev/null
certmgr -add -c My "$dir/cert.cer" >/dev/null
