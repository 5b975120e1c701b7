// Dialogs, prompts and library pieces without callers (those through stubs/TestHooks.cs).
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);

async function open(file) {
  const page = await openPage(await startServer(), file);
  await page.waitForSelector('.SegmentNum', { timeout: 60000 });
  page.hook = (name, ...a) => page.evaluate(async ([n, a]) =>
    (await getDotnetRuntime(0).getAssemblyExports('FocusWheel.dll')).TestHooks[n](...a), [name, a]);
  page.log = () => page.evaluate(() => window.hookLog || []);
  page.gone = sel => page.waitForFunction(s => !document.querySelector(s), sel);
  return page;
}
const texts = (page, sel) => page.locator(sel).allTextContents();

test('Dialog.Aw keeps custom buttons first, then cancel, then OK; warn icon; onClose; the awaiter goes on', async () => {
  const page = await open('focus-wheel.html');
  await page.hook('Dialog', true, false);
  await page.waitForSelector('.pnxDialog');
  assert.deepStrictEqual(await texts(page, '.ui-dialog-buttonset button'), ['mine', 'nope', 'Ok']);
  assert.strictEqual(await page.locator('.pnxDialog .pnxDialogWarn').count(), 1);
  await page.click('.ui-dialog-buttonset button >> text=mine');
  assert.deepStrictEqual(await page.log(), ['mine']);
  await page.click('.ui-dialog-buttonset button >> text=nope');
  await page.gone('.ui-dialog, .ui-widget-overlay');
  assert.deepStrictEqual(await page.log(), ['mine', 'cancel', 'close', 'went on']);
  // Without OK and closed by Escape: neither okFn nor cancelFn, but onClose and the awaiter.
  await page.hook('Dialog', false, true);
  await page.waitForSelector('.pnxDialog');
  assert.deepStrictEqual(await texts(page, '.ui-dialog-buttonset button'), ['mine', 'nope']);
  assert.strictEqual(await page.locator('.pnxDialogWarn').count(), 0);
  await page.keyboard.press('Escape');
  await page.gone('.ui-dialog, .ui-widget-overlay');
  assert.deepStrictEqual((await page.log()).slice(4), ['close', 'went on']);
  assertNoErrors(page);
});

test('AskOk and AskOkCancel: Enter confirms, Escape or cancel cancels, the cover sits above the wheel and goes', async () => {
  const page = await open('focus-wheel.html');
  await page.hook('AskOk', 'Done?');
  await page.waitForSelector('.askDeleteDiv >> text=Done?');
  assert.deepStrictEqual(await texts(page, '.askDeleteDiv button'), ['ok']);
  await page.keyboard.press('Escape');
  await page.gone('.askDeleteCover');
  await page.hook('AskOkCancel', 'Go?', '#FwOuter');
  await page.waitForSelector('.askDeleteDiv');
  // The box lies over the wheel's pieces and takes the clicks.
  assert.ok(await page.evaluate(() => {
    const r = document.querySelector('.askDeleteDiv').getBoundingClientRect();
    return !!document.elementFromPoint(r.x + r.width / 2, r.y + r.height / 2).closest('.askDeleteDiv');
  }));
  await page.keyboard.press('Enter');
  await page.gone('.askDeleteCover');
  await page.hook('AskOkCancel', 'Go?', '#FwOuter');
  await page.click('.askDeleteDiv .cancel');
  await page.gone('.askDeleteCover');
  assert.deepStrictEqual(await page.log(), ['ok', 'cancel']);
  assertNoErrors(page);
});

test('gears spin, MyPopBtn opens a MyPop that closes again, DeepUrl', async () => {
  const page = await open('focus-wheel.html');
  await page.hook('PutGear', '#Gear4', 'nsb/fw/images/gear188.png', -188);
  await page.waitForSelector('.WheelWheel > #Gear4.spincc', { state: 'visible' });
  const anim = () => page.$eval('#Gear4', g => getComputedStyle(g).animationName + ' ' + getComputedStyle(g).animationDuration);
  assert.strictEqual(await anim(), 'spincc 10s');
  await page.hook('RotateGear', '#Gear4', 500);
  assert.strictEqual(await anim(), 'spincc 0.5s');

  await page.hook('PopBtn', '#Choosers', 'open');
  for (const closer of ['#MyPopEditor .closer', '.myPopOpenerClone', '#Hider']) {
    await page.click('.myPopBtn button');
    await page.waitForSelector('#MyPopEditor');
    await page.click(closer, { position: { x: 5, y: 5 } });
    await page.gone('#MyPopEditor');
    assert.ok(await page.locator('#Hider').isHidden());
  }
  assert.strictEqual(await page.hook('DeepUrl', 'https://x.org/w?id=5'), 'https://x.org/w?id=5');
  assertNoErrors(page);
});
