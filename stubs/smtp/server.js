// Stand-in for the mail server the ERP sends through, which can't be reached from here: npm's smtp-server on
// 127.0.0.1, port 25 and port 587 (with STARTTLS), accepting the code's login and writing each message it
// receives, after the envelope's sender and recipients, to a file in a folder.
// Usage: node server.js <folder> <key.pem> <cert.pem>
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');

const [folder, key, cert] = process.argv.slice(2);
fs.mkdirSync(folder, { recursive: true });
let received = 0;

for (const port of [25, 587]) {
  const server = new SMTPServer({
    key: fs.readFileSync(key),
    cert: fs.readFileSync(cert),
    // Mono's SmtpClient speaks TLS 1.0 only, whose signatures OpenSSL 3 refuses at its default level
    ciphers: 'DEFAULT:@SECLEVEL=0',
    authOptional: true,
    allowInsecureAuth: true,
    onAuth(auth, session, callback) {
      callback(null, { user: auth.username });
    },
    onData(stream, session, callback) {
      const chunks = [];
      stream.on('data', (chunk) => chunks.push(chunk));
      stream.on('end', () => {
        const envelope = 'X-Envelope-From: ' + session.envelope.mailFrom.address + '\r\n'
          + 'X-Envelope-To: ' + session.envelope.rcptTo.map((to) => to.address).join(', ') + '\r\n'
          + 'X-Login: ' + (session.user || '') + '\r\n';
        const name = Date.now() + '-' + String(++received).padStart(4, '0') + '.eml';
        fs.writeFileSync(path.join(folder, name), Buffer.concat([Buffer.from(envelope), ...chunks]));
        callback();
      });
    },
  });
  server.on('error', (error) => console.error(error.message));
  server.listen(port, '127.0.0.1');
}
console.log('SMTP stand-in listening on 127.0.0.1:25 and :587, writing to ' + folder);
