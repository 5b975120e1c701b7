// Filling, editing, respoking, erasing, copying, theming and resizing a wheel, as a user does.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);
let server, page;

async function open(path) {
  server = server || await startServer();
  const p = await openPage(server, path);
  await p.setViewportSize({ width: 1000, height: 1000 });
  await p.waitForSelector('#CenterText', { timeout: 60000 });
  return p;
}
const wait = (p, fn, arg) => p.waitForFunction(fn, arg, { timeout: 30000 });
const js = (p, fn, arg) => p.evaluate(fn, arg);
// Clicks slice k of n (clockwise from the top, 0-based) at the given fraction of its width
// (-0.5..0.5), or the centre when no slice is given.
async function click(p, k, n, side = 0) {
  const b = await js(p, () => document.querySelector('#Pie').getBoundingClientRect().toJSON());
  const a = n ? (k + side) * 2 * Math.PI / n : 0, r = n ? b.width * 0.35 : 0;
  await p.mouse.click(b.x + b.width / 2 + r * Math.sin(a), b.y + b.height / 2 - r * Math.cos(a));
}
// Waits for a new editor to take the focus, as a user waits to see it, then types.
async function type(p, text, key = 'Enter') {
  await wait(p, () => { const a = document.activeElement; return a.matches('textarea.Input') && !a.seen && (a.seen = 1); });
  if (text) await p.keyboard.type(text);
  if (key) await p.keyboard.press(key);
}
const editor = p => js(p, () => { const t = document.querySelector('textarea.Input'); return t && t.value; });
const pieceText = (p, i) => js(p, i => document.querySelector('#Piece' + i).textContent, i);
const pings = async item => (await server.pings()).filter(x => x.Item === item).map(x => JSON.parse(x.Data));

test('fill a focus wheel', async () => {
  page = await open('focus-wheel.html');
  await js(page, () => jQuery(document).on('PnxWheelFinishEv', () => window.finished = (window.finished || 0) + 1));
  await click(page);
  await type(page, '', 'Enter'); // empty Enter reopens the starting-text editor
  await type(page, '', 'Escape');
  assert.strictEqual(await editor(page), null);
  await click(page);
  await type(page, 'I feel stuck');
  assert.strictEqual(await js(page, () => document.querySelector('.WereBox').textContent), 'I feel stuck');
  await type(page, 'I am free');
  await wait(page, () => document.querySelector('#CenterText').textContent === 'I am free');
  for (let i = 1; i <= 12; i++) {
    await type(page, 'slice ' + i, i === 1 ? null : i === 2 ? 'Tab' : 'Enter');
    if (i === 1) {
      await page.keyboard.press('Shift+Enter');
      await page.keyboard.type('more');
      await page.keyboard.press('Enter');
      await wait(page, () => document.querySelectorAll('.ImgBalloon').length === 1 &&
        document.querySelector('.WereBox').offsetWidth < 120);
    }
  }
  await wait(page, () => /matrix\((?!1, 0, 0, 1,)/.test(getComputedStyle(document.querySelector('.WheelWheel')).transform));
  await wait(page, () => window.finished === 1 && document.querySelectorAll('img.yatta').length === 2);
  assert.strictEqual(await js(page, () => document.querySelectorAll('.ImgBalloon').length), 12);
  const [lh, fs] = await js(page, () => ['lineHeight', 'fontSize'].map(k => parseFloat(getComputedStyle(document.querySelector('.WereBox'))[k])));
  assert.ok(lh >= fs, 'starting text lines ' + lh + 'px apart'); // the lines don't overlap
  // Every slice's text is laid out alike, however its slice is turned.
  const shifts = await js(page, () => [...document.querySelectorAll('.piece')]
    .map(p => Math.round(parseFloat(p.querySelector('span').style.transform.slice(11)) * 100)));
  assert.deepStrictEqual(new Set(shifts).size, 1, shifts.join());
  assert.match(await pieceText(page, 11), /slice12/);
  const saved = JSON.parse(await js(page, () => localStorage.getItem('SavedWheels'))).value[0];
  const segs = ['slice 1\nmore', ...Array.from({ length: 11 }, (_, i) => 'slice ' + (i + 2))];
  assert.deepStrictEqual([saved.were, saved.yatta, saved.segs], ['I feel stuck', 'I am free', segs]);
  assert.deepStrictEqual((await server.store()).things.map(t => t.thing.segs), [segs]);
  const [done] = await pings('CompleteFw');
  assert.deepStrictEqual(done.stats, { segs: 12, segwords: 24, yattawords: 3 });
  assertNoErrors(page);
});

test('a click on a slice edits that slice, after the spin too', async () => {
  for (const [k, side] of [[4, 0.4], [9, -0.4]]) {
    await click(page, k, 12, side);
    await type(page, null, null);
    assert.strictEqual(await editor(page), 'slice ' + (k + 1));
    // The editor sits over the following slice.
    const deg = await js(page, () => { const c = document.querySelector('#Pie').getBoundingClientRect(),
      e = document.querySelector('#InputOuter').getBoundingClientRect();
    return Math.atan2(e.x + e.width / 2 - c.x - c.width / 2, c.y + c.height / 2 - e.y - e.height / 2) * 180 / Math.PI; });
    assert.ok(Math.abs((deg + 360) % 360 - (k + 1) * 30) < 5, 'editor at ' + deg);
    if (k === 4) await page.keyboard.press('Escape');
  }
  await page.keyboard.press('Control+A');
  await page.keyboard.type('tenth');
  await page.keyboard.press('Enter');
  await type(page, null, 'Escape');
  await wait(page, () => document.querySelector('#Piece9').textContent === '10tenth');
  assertNoErrors(page);
});

test('copy text shows the wheel as text until closed', async () => {
  await page.click('#SaveBtn');
  const text = await js(page, () => document.querySelector('textarea.OnTextCopy').value);
  assert.ok(text.startsWith('I feel stuck\n\nI am free\n\n1. slice 1\nmore\n2. slice 2\n'), text);
  assert.ok(text.endsWith('10. tenth\n11. slice 11\n12. slice 12\n'), text);
  await page.click('.closer');
  assert.strictEqual(await js(page, () => document.querySelectorAll('textarea.OnTextCopy').length), 0);
  assertNoErrors(page);
});

test('a theme swatch restyles the wheel, text kept', async () => {
  const rim = () => js(page, () => [...document.querySelector('#Pie').getContext('2d').getImageData(350, 40, 1, 1).data].join());
  assert.strictEqual(await rim(), '165,206,232,255');
  await page.click('#Choosers .Swatch.Rose');
  await wait(page, () => document.querySelector('#Piece0').textContent.includes('more'));
  assert.strictEqual(await rim(), '243,177,198,255');
  assert.ok(await page.isVisible('#SaveBtn')); // the finished wheel still offers copy text
  assertNoErrors(page);
});

test('a window resize redraws the wheel and keeps its data', async () => {
  await js(page, () => document.querySelector('#Piece0').old = 1);
  await page.setViewportSize({ width: 900, height: 900 });
  await wait(page, () => !document.querySelector('#Piece0').old && document.querySelector('#CenterText'));
  // A resize may come as more than one event, each redrawing the slices one by one: wait for the last.
  await wait(page, () => document.querySelector('#Piece11').textContent === '12slice12' &&
    [document.querySelector('#CenterText').textContent, document.querySelector('#Piece0').textContent.replace(/\s/g, ''),
      document.querySelector('.WereBox').textContent].join('|') === 'I am free|1slice1more|I feel stuck');
  await click(page, 2, 12);
  await type(page, null, null);
  assert.strictEqual(await editor(page), 'slice 3');
  await page.keyboard.press('Escape');
  assertNoErrors(page);
});

test('erase pings with stats and theme, clears the text and rebuilds the wheel', async () => {
  await js(page, () => document.querySelector('#CenterText').old = 1);
  // With animations off the spin ends at once, before the staggered slice redraws, as on a slow machine.
  await js(page, () => jQuery.fx.off = true);
  await page.click('#ClearBtn');
  let erase;
  while (!([erase] = await pings('EraseFw')).length) await page.waitForTimeout(100);
  await wait(page, () => document.querySelector('#CenterText') && !document.querySelector('#CenterText').old &&
    document.querySelectorAll('.SegmentNum').length === 12 && !document.querySelector('.piebox'));
  await js(page, () => jQuery.fx.off = false);
  assert.deepStrictEqual([erase.stats.segs, erase.theme], [12, 'Rose']);
  assert.deepStrictEqual(await js(page, () => [document.querySelectorAll('.piebox, .WereBox').length,
    document.querySelector('#CenterText').textContent]), [0, 'Click here to start']);
  await click(page);
  await type(page, null, null);
  assert.strictEqual(await editor(page), '');
  assertNoErrors(page);
});

test('erase with no words sends no EraseFw ping but still rebuilds', async () => {
  const p = await open('focus-wheel.html');
  await js(p, () => document.querySelector('#CenterText').old = 1);
  await p.click('#ClearBtn');
  await wait(p, () => document.querySelector('#CenterText') && !document.querySelector('#CenterText').old);
  assert.strictEqual((await pings('EraseFw')).length, 1); // the one from the erase test above only
  assertNoErrors(p);
});

test('the spokes selector rebuilds the wheel with that count, text kept', async () => {
  const p = await open('appreciation.html');
  await click(p);
  await type(p, 'my family');
  await type(p, 'first thanks');
  await type(p, 'second thanks');
  await type(p, null, 'Escape');
  await wait(p, () => document.querySelector('#Piece1').textContent === '2secondthanks' && !jQuery(':animated').length);
  await p.waitForTimeout(1500); // the hearts' flight ends before the wheel is rebuilt
  await p.selectOption('#SegWidget', '7');
  await type(p, null, 'Escape'); // the next empty slice opens by itself
  assert.deepStrictEqual(await js(p, () => [document.querySelectorAll('.SegmentNum').length,
    document.querySelector('#CenterText').textContent, parseFloat(document.querySelector('#Piece6').style.transform.slice(7))]),
  [7, 'my family', 308.571]);
  await wait(p, () => document.querySelector('#Piece1').textContent === '2secondthanks');
  await click(p, 6, 7, 0.4);
  await type(p, 'seventh', 'Tab');
  await wait(p, () => document.querySelector('#Piece6').textContent === '7seventh');
  await p.keyboard.press('Escape');
  await wait(p, () => !jQuery(':animated').length);
  // One resize: one redraw of the current wheel, text kept.
  await js(p, () => document.querySelector('#Piece1').old = 1);
  await p.setViewportSize({ width: 900, height: 900 });
  await wait(p, () => !document.querySelector('#Piece1').old && document.querySelector('#Piece6').textContent === '7seventh');
  assert.deepStrictEqual(await js(p, () => [jQuery._data(window, 'events').resize.length, document.querySelectorAll('#SegWidget').length,
    document.querySelector('#CenterText').textContent, document.querySelector('#Piece1').textContent]), [1, 1, 'my family', '2secondthanks']);
  // Shift-click beside the wheel draws each slice's text onto its own slice (degrees from the top).
  await js(p, () => {
    const ctx = CanvasRenderingContext2D.prototype, fill = ctx.fillText;
    window.drawn = [];
    ctx.fillText = function (c, ...a) { const m = this.getTransform(); drawn.push([c, Math.atan2(m.b, m.a) * 180 / Math.PI]); return fill.call(this, c, ...a); };
  });
  const b = await p.locator('#Pie').boundingBox();
  await p.keyboard.down('Shift');
  await p.mouse.click(b.x + b.width + 100, b.y + 100);
  await p.keyboard.up('Shift');
  const drawn = await js(p, () => drawn), at = drawn.map(d => d[0]).join('').indexOf('seventh');
  const deg = drawn.slice(at, at + 7).reduce((t, d) => t + (d[1] + 360) % 360, 0) / 7;
  assert.ok(at >= 0 && Math.abs(deg - 308.571) < 1, 'slice 7 drawn at ' + deg);
  assertNoErrors(p);
});
