// The ho'oponopono, yes and gratitude wheels, filled as a user fills them.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, waitForText, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);

// A point in slice k of an n-slice wheel (slice 0 on top, then clockwise), or the centre.
async function at(page, k, n) {
  const b = await page.locator('#Pie').boundingBox(), a = (90 - k * 360 / n) * Math.PI / 180, r = k < 0 ? 0 : b.width * .35;
  return [b.x + b.width / 2 + r * Math.cos(a), b.y + b.height / 2 - r * Math.sin(a)];
}
const click = async (page, k, n) => page.mouse.click(...await at(page, k, n));
const editor = page => page.waitForFunction(() => {
  const t = document.querySelector('#InputOuter textarea');
  return t && t === document.activeElement && !t.value;
});
const hint = async page => (await page.locator('#InputOuter textarea').getAttribute('placeholder')) +
  ' ' + await page.locator('#InputOuter').textContent();
async function type(page, text) {
  await editor(page);
  await page.keyboard.type(text);
  await page.keyboard.press('Enter');
}
const sliceText = (page, k) => page.evaluate(k => $('#Piece' + k + ' .piebox').text(), k);
const opened = async (server, file, opts) => {
  const p = await openPage(server, file, opts);
  await p.waitForSelector('#CenterText .CenterCenter', { timeout: 60000 });
  return p;
};
const hopoTexts = ['sorry', 'forgive', 'love', 'thanks'];

test("ho'oponopono wheel: prompts, dim, 540° spin, timer dialog, green timer and finish 68 s later", async () => {
  const page = await opened(await startServer(), 'hooponopono.html', { clock: true });
  await click(page, -1, 4);
  await editor(page);
  assert.match(await hint(page), /heal or change.*Example: I wish Jordan/);
  await page.keyboard.press('Enter'); // nothing typed: asked again
  await type(page, 'Jordan shouts');
  assert.match(await hint(page), /All Better/);
  await type(page, 'All calm');
  for (const [i, p] of ["I'm sorry", 'Please forgive me', 'I love you', 'Thank you'].entries()) {
    await editor(page);
    assert.ok((await hint(page)).startsWith(`("${p}`) && /Example: /.test(await hint(page)), p);
    await type(page, hopoTexts[i]);
  }
  await waitForText(page, '.ui-dialog', 'until 68 seconds have elapsed', 20000);
  assert.deepStrictEqual(await page.evaluate(() => [0, 1, 2, 3].map(i => $('#Piece' + i).css('opacity'))), ['0.3', '0.3', '1', '0.3']);
  assert.strictEqual(await page.evaluate(() => $('.WheelWheel')[0].style.transform), 'rotate(540deg)');
  assert.strictEqual(await sliceText(page, 2), 'love');
  await page.evaluate(() => $(document).on('PnxWheelFinishEv', () => window.finished = (window.finished || 0) + 1));
  // The page's clock stands still from here: the timer counts only the time the test moves on.
  await page.clock.pauseAt(await page.evaluate(() => Date.now() + 5000));
  await page.click('.ui-dialog button:has-text("Ok")');
  await page.clock.runFor(500);
  await waitForText(page, '.DoTime', '0 sec');
  const timer = () => page.evaluate(() => [$('.DoTime').text(), $('.DoTime')[0].style.background, window.finished]);
  await page.clock.fastForward(67000);
  assert.match((await timer()).join(), /^6[78] sec,,$/);
  await page.clock.fastForward(3000);
  assert.match((await timer()).join(), /^7[01] sec,rgb\(119, 240, 119\),1$/);
  assertNoErrors(page);
});

test("ho'oponopono wheel: once the timer was explained in this session, it starts without the dialog, and erase stops it", async () => {
  const page = await opened(await startServer(), 'hooponopono.html', { sessionStorage: { 'Wheel-SeenHopoTmrMsg': 'true' } });
  await page.evaluate(() => { // the page's one-second intervals that still run
    const set = setInterval, clear = clearInterval; window.ticking = new Set();
    window.setInterval = (f, ms) => { const id = set(f, ms); if (ms === 1000) ticking.add(id); return id; };
    window.clearInterval = id => { ticking.delete(id); clear(id); };
  });
  await click(page, -1, 4);
  for (const t of ['Jordan shouts', 'All calm', ...hopoTexts]) await type(page, t);
  await waitForText(page, '.DoTime', 'sec', 20000);
  assert.strictEqual(await page.locator('.ui-dialog').count(), 0);
  // Erase removes the timer, and it stops ticking.
  assert.strictEqual(await page.evaluate(() => ticking.size), 1);
  await page.click('#ClearBtn');
  await page.waitForFunction(() => !document.querySelector('.DoTime') && !ticking.size, null, { timeout: 20000 });
  assertNoErrors(page);
});

test('yes wheel: list, rank by clicks to GO DO IT, saved finalized, shown finished when reopened', async () => {
  const server = await startServer();
  // A tune-up session on its yes-wheel step keeps the wheel, so a reload reopens the saved wheel.
  const tu = { started: true, step: 3, topic: '/t', steps: [{}, {}, {}, { name: 'find your true yes right now' }] };
  await fetch(server.url + 'nsb/base/App/sql.storage.php', { method: 'POST', body: JSON.stringify({ op: 'save', topic: '/t', browser: 'b1', data: tu }) });
  const page = await opened(server, 'yes-wheel.html', { sessionStorage: { PnxTuneUp: '/t' },
    localStorage: { '@BrowserId': JSON.stringify({ type: 'ZendeNex.MachineContainer.BrowserType', value: { id: 'b1' } }) } });
  await waitForText(page, '#CenterText', 'HIGHEST YES');
  await click(page, -1, 5);
  await editor(page);
  assert.match(await hint(page), /really exciting/);
  for (const t of ['swim', 'read', 'paint', 'run', 'cook']) await type(page, t);
  await waitForText(page, '#CenterText', 'MOST EXCITING', 20000);
  // Each redraw is waited for: a click while slices are still being redrawn would rank stale text.
  const order = "[0, 1, 2, 3, 4].map(k => $('#Piece' + k + ' .piebox').text()).join()";
  const shows = want => page.waitForFunction(`${order} === '${want}'`, null, { timeout: 20000 });
  await click(page, 3, 5);
  await shows('run,swim,read,paint,cook');
  await waitForText(page, '#CenterText', 'Now click the next brightest thing');
  assert.strictEqual(await page.textContent('#CenterText font'), '(click here to restart)'); // the wheel's message is HTML
  await click(page, 0, 5); // already ranked: nothing moves
  await page.waitForTimeout(800);
  assert.strictEqual(await page.evaluate(order), 'run,swim,read,paint,cook');
  await page.locator('img.ImgBalloon').nth(3).click();
  await shows('run,paint,swim,read,cook');
  await click(page, 4, 5);
  await shows('run,paint,cook,swim,read');
  await click(page, 4, 5);
  await waitForText(page, '#CenterText', 'GO DO IT', 20000);
  assert.strictEqual(await page.locator('#CenterText br').count(), 4);
  const final = 'run,paint,cook,read,swim';
  await shows(final);
  const { things } = await server.store();
  assert.deepStrictEqual([things[0].thing.segs.join(), things[0].thing.more], [final, { finalized: true }]);
  await page.reload();
  await waitForText(page, '#CenterText', 'GO DO IT', 25000);
  await shows(final);
  assertNoErrors(page);
});

test('gratitude wheel: the centre click opens the centre editor, then the slices', async () => {
  const page = await opened(await startServer(), 'appreciation.html');
  await click(page, -1, 10);
  await editor(page);
  assert.match(await hint(page), /subject of your grattitude/);
  await page.keyboard.press('Enter'); // nothing typed: asked again
  await type(page, 'my family');
  assert.match(await hint(page), /^What are you grateful for\?/);
  await type(page, 'sun');
  assert.match(await hint(page), /^What else are you grateful for\?/);
  await type(page, 'rain');
  await waitForText(page, '#CenterText', 'my family');
  await page.waitForFunction(() => $('#Piece1 .piebox').text() === 'rain');
  assert.strictEqual(await sliceText(page, 0), 'sun');
  assertNoErrors(page);
});
