// Each wheel page opens with its own wheel, controls and load pings.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);

const wheels = [
  ['focus-wheel.html', 12, 'Click here to start', false],
  ['hooponopono.html', 4, 'Click here to heal', false],
  ['yes-wheel.html', 5, 'Click here to find your HIGHEST YES', true],
  ['appreciation.html', 10, 'Click to express gratitude now', true],
];

async function openWheel(s, file, options) {
  const page = await openPage(s, file, options);
  await page.waitForFunction(() => document.querySelector('#CenterText') && window.jQuery('#FwOuter').is(':visible'), null, { timeout: 60000 });
  return page;
}

for (const [file, spokes, clickHere, selector] of wheels) {
  test(`${file} shows its wheel with ${spokes} spokes`, async () => {
    const s = await startServer();
    const page = await openWheel(s, file);
    assert.strictEqual(await page.locator('#WheelLoadingMsg').count(), 0);
    assert.deepStrictEqual(await page.locator('.SegmentNum').allTextContents(),
      Array.from({ length: spokes }, (_, i) => String(i + 1)));
    assert.strictEqual((await page.locator('#CenterText').innerText()).replace(/\s+/g, ' '), clickHere);
    assert.strictEqual(await page.locator('#Choosers .Swatch').count(), 4);
    assert.strictEqual(await page.locator('#ClearBtn').innerText(), 'erase');
    assert.strictEqual(await page.locator('#SaveBtn').innerText(), 'copy text');
    assert.strictEqual(await page.locator('#SegWidget').count(), selector ? 1 : 0);
    const pie = await page.evaluate(() => document.querySelector('#Pie').getContext('2d').getImageData(350, 100, 1, 1).data[3]);
    assert.ok(pie > 0, 'the pie is drawn on the canvas');
    while ((await s.pings()).length < 2) await page.waitForTimeout(100);
    assert.deepStrictEqual((await s.pings()).map(p => p.Item), ['LoadFwPage', 'NewFwPage']);
    assertNoErrors(page);
  });
}

test('a stored theme adds its stylesheet and body class; index.html sends no load ping', async () => {
  const s = await startServer();
  const page = await openPage(s, 'index.html', { localStorage: { '@Theme': 'dark' } });
  await page.waitForSelector('link[href^="nsb/themes/dark.css"]', { state: 'attached' });
  assert.match(await page.getAttribute('body', 'class'), /\bdark\b/);
  await page.waitForSelector('#TuWidget');
  assert.deepStrictEqual(await s.pings(), []);
});
