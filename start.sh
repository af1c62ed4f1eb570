#!/bin/bash
# 起動コマンド: 必要ならビルドし、stubs/sites のサイトを起動して、出力フォルダから Mono でプログラムを動かします。
#   SITES_PORT   サイト (プロキシ) のポート。既定は 8080
#   NICO_ACCOUNT ニコニコ動画のスタブが通すアカウント (メール:パスワード)。既定は user@example.jp:password
#   SITES_RATE   動画の送信速度 (バイト/秒)。キューやキャンセルを見るときに遅くする
set -e
cd "$(dirname "$0")"
dotnet build src --nologo -v q > /dev/null
port=${SITES_PORT:-8080}
log=$(mktemp)
python3 stubs/sites/server.py --port "$port" --account "${NICO_ACCOUNT:-user@example.jp:password}" --rate "${SITES_RATE:-0}" > "$log" 2>&1 &
server=$!
trap 'kill $server 2> /dev/null; rm -f "$log"' EXIT
until grep -q ready "$log"; do
	kill -0 $server 2> /dev/null || { cat "$log"; exit 1; }
	sleep 0.2
done
cert-sync --quiet --user stubs/sites/.state/ca.pem
cd src/bin/Debug/net48
http_proxy=http://127.0.0.1:$port MONO_IOMAP=all mono VideoDownloader.exe "$@"
