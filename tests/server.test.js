// The server stand-in alone: pings with file times, topics kept across a restart.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const fs = require('fs'), path = require('path');
const { startServer, closeAll } = require('./helpers');

after(closeAll);

const post = async (url, body, type) => (await fetch(url, {
  method: 'POST', headers: { 'Content-Type': type }, body,
})).json();
const storage = (s, q) => post(s.url + 'nsb/base/App/sql.storage.php', JSON.stringify(q), 'application/json');

test('server records pings, answers file times and keeps topics', async () => {
  const s = await startServer();
  const form = 'Project=FocusWheel&UserId=u1&Item=LoadFwPage&Utc=0&Data=x' +
    '&filetimes%5B%5D=..%2Fjs%2FFocusWheel.js&filetimes%5B%5D=..%2F..%2F..%2F..%2Fpackage.json&nostore=false&loadtime=5';
  const answer = await post(s.url + 'nsb/base/App/sql.myping.php', form, 'application/x-www-form-urlencoded');
  const file = path.join(__dirname, '..', 'publish', 'wwwroot', 'nsb', 'base', 'js', 'FocusWheel.js');
  if (fs.existsSync(file)) {
    assert.deepStrictEqual(answer, { '../js/FocusWheel.js': Math.floor(fs.statSync(file).mtimeMs / 1000) });
  } else assert.deepStrictEqual(answer, {});
  const pings = await s.pings();
  assert.strictEqual(pings.length, 1);
  assert.strictEqual(pings[0].Item, 'LoadFwPage');
  assert.deepStrictEqual(pings[0].filetimes, ['../js/FocusWheel.js', '../../../../package.json']);

  assert.deepStrictEqual(await storage(s, { op: 'save', topic: '/t/a', data: { n: [1, 2] } }), { ok: true });
  assert.deepStrictEqual(await storage(s, { op: 'save', topic: '/t/b', data: 'b' }), { ok: true });
  assert.deepStrictEqual(await storage(s, { op: 'remove', topic: '/t/b' }), { ok: true });
  assert.deepStrictEqual(await storage(s, { op: 'load', topic: '/t/b' }), { ok: true, data: null });
  assert.deepStrictEqual(await storage(s, { op: 'store', thing: { w: 1 } }), { ok: true, id: 1 });

  await s.restart();
  assert.deepStrictEqual(await storage(s, { op: 'load', topic: '/t/a' }), { ok: true, data: { n: [1, 2] } });
  assert.deepStrictEqual((await s.store()).things, [{ w: 1 }]);
  assert.strictEqual((await s.pings()).length, 1);
  await s.stop();
});
