// Stand-in mail server for local runs and tests: accepts only the configured
// user/password (AUTH after STARTTLS) and writes every received message to a folder.
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');

const port = Number(process.env.SMTP_PORT || 2525);
const user = process.env.SMTP_USER || 'noreply@belmerel.local';
const pass = process.env.SMTP_PASS || 'smtp-pass';
const mailDir = process.env.SMTP_MAIL_DIR || path.join(__dirname, 'mail');
fs.mkdirSync(mailDir, { recursive: true });
let counter = 0;

const options = {
  secure: false,
  key: fs.readFileSync(path.join(__dirname, 'key.pem')),
  cert: fs.readFileSync(path.join(__dirname, 'cert.pem')),
  authMethods: ['PLAIN', 'LOGIN'],
  onAuth(auth, session, cb) {
    if (auth.username === user && auth.password === pass) return cb(null, { user });
    const err = new Error('Authentication failed');
    err.responseCode = 535;
    cb(err);
  },
  onData(stream, session, cb) {
    const file = path.join(mailDir, `${Date.now()}-${++counter}.eml`);
    const out = fs.createWriteStream(file);
    stream.pipe(out);
    out.on('finish', () => { console.log(`saved ${file}`); cb(); });
    out.on('error', cb);
  },
};

for (const host of ['127.0.0.1', '::1']) {
  const server = new SMTPServer(options);
  server.on('error', (err) => {
    console.error(`${host}: ${err.message}`);
    if (err.syscall === 'listen' && host === '127.0.0.1') process.exit(1); // e.g. port taken
  });
  server.listen(port, host, () => console.log(`SMTP stand-in on ${host}:${port}`));
}
