-- 本机测试用的 XMPP 服务器配置，由 prosody/start.sh 启动，只听 127.0.0.1
local dir = os.getenv("PROSODY_DIR")
run_as_root = true
interfaces = { "127.0.0.1" }
data_path = dir
pidfile = dir .. "/prosody.pid"
certificates = dir
log = { info = dir .. "/prosody.log" }
modules_enabled = { "roster", "saslauth", "disco", "posix" }
authentication = "internal_plain"
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
VirtualHost "localhost"
