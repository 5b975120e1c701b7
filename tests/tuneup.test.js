// The tune-up session across the pages, and its step details.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, waitForText, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);

const TOPIC = '/PnxTools/QuickElevator';
const NAMES = ['create your vision cloud', 'appreciation - the golden goose that gives',
  "clear out the cobwebs using ho'oponopono", 'find your true yes right now',
  'your play elevator has arrived at your floor'];
// The session a page's browser keeps on the server (topics with a browser id are keyed by it).
const browserId = page => page.evaluate(() => JSON.parse(localStorage['@BrowserId']).value.id);
const tu = async (s, page) => (await s.store()).topics[(await browserId(page)) + ' ' + TOPIC];
const seen = async (page, num, name) => {
  await waitForText(page, '#TuWidget .stepNum', num, 20000);
  await waitForText(page, '#TuWidget .stepName', name);
};

// Opens a page inside a session stored on the server as it was, step names and progress only.
async function resume(s, path, data) {
  data.steps = NAMES.map((name, i) => Object.assign({ name, isDone: true, isStarted: true }, data.steps[i]));
  await fetch(s.url + 'nsb/base/App/sql.storage.php', { method: 'POST', body: JSON.stringify({ op: 'save',
    topic: TOPIC, browser: 'b1', data: Object.assign({ started: true, topic: TOPIC }, data) }) });
  return openPage(s, path, { sessionStorage: { PnxTuneUp: JSON.stringify({ type: 'System.String', value: TOPIC }) },
    localStorage: { '@BrowserId': JSON.stringify({ type: 'ZendeNex.MachineContainer.BrowserType', value: { id: 'b1' } }) } });
}

// Opens the home page and starts a session there: its first step opens on appreciation.html.
async function start(s, options) {
  const page = await openPage(s, 'index.html', options);
  await page.click('#TuStartBtn', { timeout: 20000 });
  await page.waitForURL(/appreciation/);
  return page;
}

async function cloud(page) {
  for (const w of ['joy', 'peace', 'light', 'ease', 'fun']) {
    await page.click('#GridCloud');
    await page.fill('#GridCloudInput', w);
    await page.press('#GridCloudInput', 'Enter');
    await page.waitForTimeout(400);
  }
}

// Fills a wheel from its centre: n entries, each ended by Enter.
async function wheel(page, n) {
  await page.click('#CenterText', { timeout: 20000 });
  for (let i = 0; i < n; i++) {
    await page.fill('#InputOuter textarea', 'w' + i);
    await page.press('#InputOuter textarea', 'Enter');
    await page.waitForTimeout(300);
  }
}

const next = async page => {
  await page.click('#TuNextBtn', { timeout: 10000 });
};

test('a session runs its steps in order across the pages', async () => {
  const s = await startServer();
  const page = await start(s, { clock: true });
  await seen(page, '1', NAMES[0]);
  await waitForText(page, '#TuWidget .quotation', 'Within 17 seconds');
  await waitForText(page, '#TuWidget .quoteBy', 'Abraham');
  await waitForText(page, '.tuTime', 'of est 2–3 min');
  assert.match(await page.textContent('.tuTime'), /^0:0\d of est 2–3 min$/);
  assert.ok(!await page.isVisible('#TuNextBtn'));
  await cloud(page);
  await next(page);
  await seen(page, '2', NAMES[1]);
  await waitForText(page, '#TuWidget .bottomBox', 'Appreciation is:');
  await wheel(page, 6);
  await next(page);
  await page.waitForURL(/hooponopono/);
  await seen(page, '3', NAMES[2]);
  await wheel(page, 6);
  await page.click('.ui-dialog-buttonpane button');
  assert.ok(!await page.isVisible('#TuNextBtn'));
  await page.clock.fastForward(69000);
  await next(page);
  await page.waitForURL(/yes-wheel/);
  await seen(page, '4', NAMES[3]);
  await wheel(page, 5);
  for (let k = 0; k < 4; k++) {
    await page.waitForTimeout(1500);
    await page.locator('.ImgBalloon').nth(4).click();
  }
  await next(page);
  await page.waitForURL(/index/);
  await seen(page, '♥', NAMES[4]);
  const d = await tu(s, page);
  assert.deepStrictEqual([d.step, d.done, d.grid.items.length], [4, true, 5]);
  assert.deepStrictEqual(d.steps.map(x => [x.isDone, x.isSkipped, !!x.savedWheel]),
    [[true, false, false], [true, false, true], [true, false, true], [true, false, true], [true, false, false]]);
  assert.strictEqual(d.steps[3].savedWheel.more.finalized, true);
  assertNoErrors(page);
});

test('step details list, skip, show/hide time, jump back, quit', async () => {
  const s = await startServer();
  const page = await start(s);
  await page.click('#TuDetailsBtn', { timeout: 20000 });
  assert.deepStrictEqual(await page.locator('#StepList .stepName').allTextContents(), NAMES.slice(0, 4));
  await waitForText(page, '#StepList .ui-accordion-content-active', 'vision cloud');
  await page.click('.noTimesCk');
  assert.ok(!await page.isVisible('.tuTime'));
  await page.click('.skipBtn');
  await seen(page, '2', NAMES[1]);
  assert.ok(!await page.isVisible('.tuTime'));
  await page.click('#TuDetailsBtn');
  await page.click('.noTimesCk');
  await waitForText(page, '.tuTime', 'of est 2–5 min');
  await page.click('#StepList .checkMark.red');
  await seen(page, '1', NAMES[0]);
  assert.deepStrictEqual((await tu(s, page)).steps.map(x => x.isSkipped), [true, false, false, false, false]);
  await page.click('#TuDetailsBtn');
  await page.click('.quitBtn');
  await page.waitForSelector('#TuStartBtn', { timeout: 20000 });
  assert.strictEqual(await tu(s, page), undefined);
  assert.strictEqual(await page.evaluate(() => sessionStorage.PnxTuneUp), undefined);
  assertNoErrors(page);
});

test('a reload resumes the stored session with new step texts, its progress and wheel kept', async () => {
  const s = await startServer();
  const page = await resume(s, 'appreciation.html', { step: 1, steps: [{ text: 'old', visitCount: 1 },
    { isDone: false, visitCount: 1, savedWheel: { were: ' ', yatta: 'sun', segs: ['sky', '', '', '', ''] } }] });
  await seen(page, '2', NAMES[1]);
  await waitForText(page, '#TuWidget .instructions', 'Pick a subject');
  await waitForText(page, '#CenterText', 'sun', 20000);
  const d = await tu(s, page);
  assert.deepStrictEqual([d.steps[0].isDone, d.steps[0].text.slice(0, 8), d.steps[1].visitCount], [true, 'Click on', 2]);
  assert.ok(!await page.isVisible('#TuNextBtn'));
  assertNoErrors(page);
});

test('once done, a redone skipped step leads to the final step, whose next ends the session', async () => {
  const s = await startServer();
  const page = await resume(s, 'appreciation.html', { done: true, step: 0, steps: [{ isSkipped: true }] });
  await seen(page, '1', NAMES[0]);
  await cloud(page);
  await next(page);
  await page.waitForURL(/index/);
  await seen(page, '♥', NAMES[4]);
  assert.strictEqual((await tu(s, page)).steps[0].isSkipped, false);
  await next(page);
  await page.waitForSelector('#TuStartBtn', { timeout: 20000 });
  assert.strictEqual(await tu(s, page), undefined);
  assertNoErrors(page);
});

test('a finish belongs to its own step: a reload keeps a done step\'s time, and marks no later step', async () => {
  const s = await startServer();
  const now = Date.now(), stop = (now - 50000) | 0; // the page's times are 32-bit
  const page = await resume(s, 'appreciation.html', { step: 1, steps: [{}, { visitCount: 1, startTime: (now - 60000) | 0,
    stopTime: stop, savedWheel: { were: ' ', yatta: 'sun', segs: ['a', 'b', 'c', 'd', 'e'] } }, { isDone: false, isStarted: false }] });
  await seen(page, '2', NAMES[1]);
  await page.evaluate(() => jQuery(document).on('PnxWheelFinishEv', () => window.finished = 1));
  await page.waitForFunction(() => window.finished, null, { timeout: 20000 }); // the saved wheel replays its finish
  await page.waitForTimeout(1500); // the shown time ticks each second
  assert.match(await page.textContent('.tuTime'), /^0:10 of/);
  assert.strictEqual((await tu(s, page)).steps[1].stopTime, stop);
  // Next at once, while the next page is slow to come: the old wheel's finish lands before it does.
  await page.route('**/hooponopono.html', async r => { await new Promise(f => setTimeout(f, 8000)); r.continue(); });
  await page.reload();
  await page.click('#TuNextBtn', { timeout: 10000, noWaitAfter: true }); // the test waits for the slow page below
  await page.waitForURL(/hooponopono/, { timeout: 30000 });
  await seen(page, '3', NAMES[2]);
  const d = await tu(s, page);
  assert.deepStrictEqual([d.step, d.steps[2].isDone, d.steps[1].stopTime], [2, false, stop]);
  assert.ok(!await page.isVisible('#TuNextBtn'));
  assertNoErrors(page);
});

test('two browsers keep a session each', async () => {
  const s = await startServer();
  const a = await start(s);
  await a.click('#TuDetailsBtn', { timeout: 20000 });
  await a.click('.skipBtn');
  await seen(a, '2', NAMES[1]);
  const b = await start(s);
  await seen(b, '1', NAMES[0]);
  await a.reload();
  await seen(a, '2', NAMES[1]);
  assert.deepStrictEqual([(await tu(s, a)).step, (await tu(s, b)).step], [1, 0]);
  assertNoErrors(a);
  assertNoErrors(b);
});
