#!/usr/bin/env bash
# 启动本机的 prosody（数据放在 .prosody/ 下，每次清空）并注册示例帐号，密码都是 123456。
# 停止: kill $(cat .prosody/prosody.pid)
set -e
cd "$(dirname "$0")/.."
export PROSODY_DIR="$PWD/.prosody"
pid=$(cat .prosody/prosody.pid 2>/dev/null || true)
[ -n "$pid" ] && kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
rm -rf .prosody && mkdir .prosody
for user in alice bob carol dave; do
	prosodyctl --config prosody/prosody.cfg.lua register $user localhost 123456
done
prosody --config prosody/prosody.cfg.lua -D
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null && exit 0; sleep 0.2; done
echo "prosody did not start" >&2; cat .prosody/prosody.log >&2; exit 1
