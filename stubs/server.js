// Stand-in for the site's PHP/SQL server: serves the published pages and the npm files they load,
// records pings (sql.myping.php) and keeps topics (shared, or per browser) and things
// (sql.storage.php) in one JSON file.
// Usage: node stubs/server.js [port]   (port 0 = any free port)
'use strict';
const http = require('http'), fs = require('fs'), path = require('path'), url = require('url');

const repo = path.resolve(__dirname, '..');
const root = path.join(repo, 'publish', 'wwwroot');
const modules = path.join(repo, 'node_modules');
const npmAllowed = new Set(['jquery', 'jquery-ui-dist', 'prefixfree', 'circletype']);
const dataFile = process.env.FW_DATA || path.join(repo, 'data', 'store.json');
const types = {
  '.html': 'text/html; charset=utf-8', '.js': 'text/javascript', '.mjs': 'text/javascript',
  '.css': 'text/css', '.json': 'application/json', '.wasm': 'application/wasm', '.png': 'image/png',
  '.gif': 'image/gif', '.jpg': 'image/jpeg', '.jpeg': 'image/jpeg', '.svg': 'image/svg+xml',
  '.dat': 'application/octet-stream', '.blat': 'application/octet-stream', '.dll': 'application/octet-stream',
};

let db = { topics: {}, things: [], pings: [] };
try { db = Object.assign(db, JSON.parse(fs.readFileSync(dataFile, 'utf8'))); } catch (e) { /* fresh store */ }
function persist() {
  fs.mkdirSync(path.dirname(dataFile), { recursive: true });
  // Written whole, then renamed into place, so a reader never finds it half written.
  fs.writeFileSync(dataFile + '.tmp', JSON.stringify(db, null, 1));
  fs.renameSync(dataFile + '.tmp', dataFile);
}

function send(res, status, body, type) {
  res.writeHead(status, { 'Content-Type': type || 'application/json', 'Cache-Control': 'no-store' });
  res.end(typeof body === 'string' || Buffer.isBuffer(body) ? body : JSON.stringify(body));
}

// Resolves rel under base; null when it escapes base.
function inside(base, rel) {
  const p = path.resolve(base, rel);
  return p === base || p.startsWith(base + path.sep) ? p : null;
}

function serveFile(res, file) {
  fs.stat(file || '', (err, st) => {
    if (!file || err) return send(res, 404, 'not found', 'text/plain');
    if (st.isDirectory()) return serveFile(res, path.join(file, 'index.html'));
    fs.readFile(file, (e, data) => e ? send(res, 404, 'not found', 'text/plain')
      : send(res, 200, data, types[path.extname(file).toLowerCase()] || 'application/octet-stream'));
  });
}

// x-www-form-urlencoded as jQuery sends it; `a[]` collects into an array.
function parseForm(text) {
  const out = {};
  for (const [k, v] of new URLSearchParams(text)) {
    if (k.endsWith('[]')) (out[k.slice(0, -2)] = out[k.slice(0, -2)] || []).push(v);
    else out[k] = v;
  }
  return out;
}

function ping(body, res) {
  const form = parseForm(body);
  db.pings.push(form);
  persist();
  const answer = {}, folder = path.join(root, 'nsb', 'base', 'App');
  for (const name of [].concat(form.filetimes || [])) {
    const file = inside(root, path.join(folder, name));
    try { if (file) answer[name] = Math.floor(fs.statSync(file).mtimeMs / 1000); } catch (e) { /* no file */ }
  }
  send(res, 200, answer);
}

function storage(body, res) {
  let q;
  try { q = JSON.parse(body); } catch (e) { return send(res, 400, { ok: false, error: 'bad json' }); }
  // A topic sent with a browser id is kept for that browser alone.
  const key = q && q.browser ? q.browser + ' ' + q.topic : q && q.topic;
  switch (q && q.op) {
    case 'save': db.topics[key] = q.data === undefined ? null : q.data; persist(); return send(res, 200, { ok: true });
    case 'load': return send(res, 200, { ok: true, data: key in db.topics ? db.topics[key] : null });
    case 'remove': delete db.topics[key]; persist(); return send(res, 200, { ok: true });
    case 'store': db.things.push(q.thing); persist(); return send(res, 200, { ok: true, id: db.things.length });
    default: return send(res, 400, { ok: false, error: 'unknown op' });
  }
}

const server = http.createServer((req, res) => {
  let pathname;
  try { pathname = decodeURIComponent(new url.URL(req.url, 'http://127.0.0.1').pathname); } catch (e) { return send(res, 400, 'bad url', 'text/plain'); }
  if (req.method === 'POST') {
    const chunks = [];
    req.on('data', c => chunks.push(c));
    req.on('end', () => {
      const body = Buffer.concat(chunks).toString('utf8');
      if (pathname === '/nsb/base/App/sql.myping.php') return ping(body, res);
      if (pathname === '/nsb/base/App/sql.storage.php') return storage(body, res);
      send(res, 404, { ok: false, error: 'no such endpoint' });
    });
    return;
  }
  if (pathname.split('/').includes('..')) return send(res, 404, 'not found', 'text/plain');
  if (pathname.startsWith('/node_modules/')) {
    const pkg = pathname.split('/')[2];
    return serveFile(res, npmAllowed.has(pkg) ? inside(modules, '.' + pathname.slice(13)) : null);
  }
  serveFile(res, inside(root, '.' + (pathname === '/' ? '/index.html' : pathname)));
});

server.listen(Number(process.argv[2] || 8080), '127.0.0.1', () => {
  console.log(`listening on http://127.0.0.1:${server.address().port}/`);
});
