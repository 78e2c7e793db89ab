#!/usr/bin/env bash
# Name mapping for the server stand-in: points the server names that the game's code uses at this machine
# (lines in the system hosts file). Run as root; running it again changes nothing.
set -e
names="dev.api.gameserver.example static.example ip.taobao.com dev.room1.service.gameserver.example"
for n in $names; do
	grep -qE "^127\.0\.0\.1[[:space:]]+$n\$" /etc/hosts || echo "127.0.0.1 $n" >> /etc/hosts
done
