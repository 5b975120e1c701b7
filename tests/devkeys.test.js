// Developer keys, ping answers, and the site's sign-in and scroll events.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, waitForText, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);

const opened = async (server, opts) => {
  const page = await openPage(server, 'focus-wheel.html', opts);
  await page.waitForSelector('#CenterText .CenterCenter', { timeout: 60000 });
  return page;
};
const shiftClick = async (page, x, y) => {
  await page.keyboard.down('Shift');
  await page.mouse.click(x, y);
  await page.keyboard.up('Shift');
};
async function note(page, keys) {
  await page.keyboard.press('Control+n');
  await page.waitForSelector('#MyPopNote textarea:focus');
  await page.keyboard.type(keys);
  await page.keyboard.press(keys ? 'Enter' : 'Escape');
  await page.waitForSelector('#MyPopNote', { state: 'detached' });
}

test('developer keys: Shift-click fills test text, Shift-click beside it draws the text, Ctrl+N notes', async () => {
  const server = await startServer();
  const page = await opened(server);
  const b = await page.locator('#Pie').boundingBox();
  await shiftClick(page, b.x + b.width / 2, b.y + 100);
  await waitForText(page, '#CenterText', 'x');
  await waitForText(page, '.WereBox', 'x');
  await page.waitForFunction(() => /Hello/.test($('#Piece0 .piebox').text()) && $('#Piece3 .piebox span').length);
  // Dark pixels above the middle: slices 1-4 (from the top, clockwise) are drawn there.
  const dark = () => page.evaluate(() => $('#Pie')[0].getContext('2d').getImageData(0, 0, 700, 250).data
    .filter((v, i) => i % 4 === 0 && v < 100).length);
  const before = await dark();
  await shiftClick(page, b.x + b.width + 200, b.y + 300);
  assert.strictEqual(await page.locator('div.piece').count(), 0);
  assert.ok(await dark() > before + 1000);

  await page.keyboard.press('Control+n'); // no note without @NsbDebug
  await page.waitForTimeout(500);
  assert.strictEqual(await page.locator('#MyPopNote').count(), 0);
  await page.evaluate(() => localStorage.setItem('@NsbDebug', 'true'));
  await note(page, 'fix the gears');
  await note(page, '');
  await page.waitForTimeout(500);
  const notes = (await server.pings()).filter(p => p.Item === 'DevNote');
  assert.deepStrictEqual(notes.map(p => [p.Project, JSON.parse(p.Data).msg.msg]), [['FocusWheel', 'fix the gears']]);
  assertNoErrors(page);
});

test('ping answers: recode is run (a bad one reported), the file time is kept, a failed ping leaves the next one sent', async () => {
  const server = await startServer();
  // index.html pings nothing, so the answers of the wheel page's pings can be changed from the start.
  const page = await openPage(server, 'index.html', { localStorage: { '@NsbDebug': 'true' } });
  const answers = [];
  let calls = 0;
  await page.route('**/sql.myping.php', async route => {
    if (++calls === 3) return route.abort();
    const r = await route.fetch(), json = await r.json();
    json.recode = ['window.rc = 7', 'nope('][answers.length];
    answers.push(json);
    route.fulfill({ response: r, json });
  });
  await page.goto(server.url + 'focus-wheel.html');
  await page.waitForSelector('#CenterText .CenterCenter', { timeout: 60000 });
  await page.waitForFunction(() => window.rc === 7);
  await page.waitForFunction(() => localStorage.FwLastFileTime);
  const time = answers[0]['../js/FocusWheel.js'];
  assert.ok(time > 0);
  await note(page, 'lost');
  await page.waitForTimeout(500);
  await note(page, 'sent again');
  for (let i = 0; i < 100 && (await server.pings()).length < 3; i++) await page.waitForTimeout(100);
  const pings = await server.pings();
  assert.deepStrictEqual(pings.map(p => p.Item), ['LoadFwPage', 'NewFwPage', 'DevNote']);
  assert.strictEqual(JSON.parse(pings[2].Data).msg.msg, 'sent again');
  assert.strictEqual(pings[1].loadtime, String(time)); // read back from FwLastFileTime
  assert.strictEqual(calls, 4);
  const expected = /SyntaxError.* doing recode nope\(|ERR_FAILED .*sql\.myping\.php/;
  assert.strictEqual(page.errors.filter(e => expected.test(e)).length, 2);
  page.errors = page.errors.filter(e => !expected.test(e));
  assertNoErrors(page);
});

test('sign-in and sign-out reload the page; AfterScrollTopEv scrolls back by the toolbar, not above the top', async () => {
  const page = await opened(await startServer());
  for (const ev of ['PxUserLoggedIn', 'PxUserLoggedOut']) {
    await page.evaluate(() => window.before = 1);
    await Promise.all([page.waitForEvent('load'), page.evaluate(ev => $(document).trigger(ev), ev)]);
    assert.strictEqual(await page.evaluate(() => window.before), undefined);
    await page.waitForSelector('#CenterText .CenterCenter', { timeout: 60000 });
  }
  await page.setViewportSize({ width: 1000, height: 400 });
  const scroll = (from, to) => page.evaluate(from => {
    scrollTo(0, from);
    $(document).trigger('AfterScrollTopEv');
  }, from).then(() => page.waitForFunction(to => scrollY === to, to));
  await page.evaluate(() => $('#PnxToolWrapper').height(80)); // the site toolbar's height
  await scroll(300, 220);
  await scroll(50, 0);
  assertNoErrors(page);
});
