// Test harness: starts the server stand-in and opens pages in chromium through playwright-core.
'use strict';
const { spawn } = require('child_process');
const fs = require('fs'), os = require('os'), path = require('path');
const { chromium } = require('playwright-core');

const repo = path.resolve(__dirname, '..');
let browser = null;
const servers = new Set(), dirs = [];

function launch(dataFile) {
  return new Promise((resolve, reject) => {
    const proc = spawn(process.execPath, [path.join(repo, 'stubs', 'server.js'), '0'],
      { cwd: repo, env: { ...process.env, FW_DATA: dataFile }, stdio: ['ignore', 'pipe', 'inherit'] });
    let out = '';
    proc.stdout.on('data', d => {
      out += d;
      const m = /listening on (http:\/\/127\.0\.0\.1:(\d+)\/)/.exec(out);
      if (m) resolve({ proc, url: m[1], port: Number(m[2]) });
    });
    proc.on('exit', code => reject(new Error('server exited with ' + code)));
  });
}

function kill(proc) {
  return new Promise(resolve => {
    if (proc.exitCode !== null || proc.signalCode) return resolve();
    proc.once('exit', resolve);
    proc.kill();
  });
}

async function startServer() {
  const dir = fs.mkdtempSync(path.join(os.tmpdir(), 'fw-'));
  dirs.push(dir);
  const server = { dataFile: path.join(dir, 'store.json') };
  // The server's data file, as it wrote it last.
  const data = () => fs.existsSync(server.dataFile) ? JSON.parse(fs.readFileSync(server.dataFile, 'utf8'))
    : { topics: {}, things: [], pings: [] };
  Object.assign(server, await launch(server.dataFile), {
    async stop() { await kill(server.proc); servers.delete(server); },
    pings: () => data().pings,
    store: () => data(),
    async restart() {
      await server.stop();
      Object.assign(server, await launch(server.dataFile));
      servers.add(server);
      return server.url;
    },
  });
  servers.add(server);
  return server;
}

async function openPage(server, urlPath, { localStorage, sessionStorage, clock } = {}) {
  browser = browser || await chromium.launch({
    executablePath: '/usr/bin/chromium',
    args: ['--headless', '--no-sandbox', '--disable-gpu', '--disable-quic', '--no-first-run',
      '--disable-background-networking', '--disable-component-update', '--disable-sync'],
  });
  const context = await browser.newContext();
  // Seeds storage before any page script on the first load only, so a reload keeps what the page stored.
  const seed = (localStorage || sessionStorage) && await context.addInitScript(([l, s]) => {
    for (const k in l || {}) window.localStorage.setItem(k, l[k]);
    for (const k in s || {}) window.sessionStorage.setItem(k, s[k]);
  }, [localStorage, sessionStorage]);
  const page = await context.newPage();
  if (clock) await page.clock.install(clock === true ? {} : clock);
  page.errors = [];
  page.on('pageerror', e => page.errors.push(String(e && e.stack || e)));
  page.on('console', m => {
    if (m.type() === 'error') page.errors.push(m.text() + ' @ ' + ((m.location() || {}).url || ''));
  });
  await page.goto(server.url + urlPath.replace(/^\//, ''));
  if (seed) await seed.dispose();
  return page;
}

async function waitForText(page, selector, text, timeout = 10000) {
  await page.waitForFunction(([sel, t]) => {
    const el = document.querySelector(sel);
    return !!el && el.textContent.includes(t);
  }, [selector, text], { timeout });
}

function assertNoErrors(page) {
  const errors = page.errors.filter(e => !/favicon/i.test(e));
  if (errors.length) throw new Error('page errors:\n' + errors.join('\n'));
}

async function closeAll() {
  if (browser) await browser.close().catch(() => {});
  browser = null;
  for (const s of [...servers]) await s.stop();
  for (const d of dirs.splice(0)) fs.rmSync(d, { recursive: true, force: true });
}

module.exports = { startServer, openPage, waitForText, assertNoErrors, closeAll };
