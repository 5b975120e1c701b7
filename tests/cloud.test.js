// The vision cloud of the tune-up session's first step, and its "my visions" pop-up.
'use strict';
const { test, after } = require('node:test');
const assert = require('node:assert');
const { startServer, openPage, assertNoErrors, closeAll } = require('./helpers');

after(closeAll);

// Opens appreciation.html and starts a tune-up session, whose first step shows the cloud.
async function openCloud(s, options) {
  const page = await openPage(s, 'appreciation.html', options);
  page.answers = [];
  page.on('dialog', d => { const a = page.answers.shift(); a == null ? d.dismiss() : d.accept(a); });
  await page.click('#TuStartBtn');
  await page.waitForSelector('.GridCloudPrompt');
  return page;
}

const words = page => page.locator('.GridCloudItem').allTextContents();
const texts = (page, sel) => page.locator(sel).allTextContents();

async function type(page, text) {
  await page.waitForSelector('#GridCloudInput');
  await page.keyboard.type(text);
  await page.keyboard.press('Enter');
}

async function add(page, list) {
  await page.click('#GridCloud', { position: { x: 600, y: 150 } });
  for (const w of list) await type(page, w);
  await page.waitForSelector('#GridCloudInput');
  await page.keyboard.press('Escape');
  await page.waitForSelector('#GridCloudAsker', { state: 'detached' });
}

async function myVisions(page, tries = 3) {
  await page.click('#GridCloudBtns #GridCloudEraseBtn');
  // A drifting word can pass over the button as it is clicked; the cloud's asker opens instead,
  // and a user closes it and clicks again.
  await page.waitForSelector('#CurrentGrid label.items label, #GridCloudInput');
  if (tries > 1 && await page.isVisible('#GridCloudInput')) {
    await page.keyboard.press('Escape');
    await page.waitForSelector('#GridCloudAsker', { state: 'detached' });
    return myVisions(page, tries - 1);
  }
  await page.waitForSelector('#CurrentGrid label.items label');
}

// Clicks a ✕ and waits for the "Delete for sure?" box.
async function askDelete(page, sel) {
  await page.click(sel + ' .gridDeletor');
  await page.waitForSelector('.askDeleteDiv');
}

async function grids(s) {
  return (await s.store()).topics['/PnxTools/Grids'].grids;
}

test('words typed into the cloud float in it and survive a reload', async () => {
  const s = await startServer();
  const page = await openCloud(s);
  await page.click('.GridCloudPrompt');
  await page.waitForSelector('#GridCloudInput');
  await page.keyboard.type('jo');
  await page.waitForSelector('.ui-autocomplete li:has-text("joy")');
  await page.keyboard.press('ArrowDown');
  await page.keyboard.press('Enter');
  // Enter on a chosen suggestion only fills it in.
  assert.strictEqual(await page.inputValue('#GridCloudInput'), 'joy');
  await page.keyboard.press('Enter');
  await type(page, '');
  await type(page, 'a big house');
  await page.waitForSelector('#GridCloudInput');
  assert.deepStrictEqual(await words(page), ['joy', 'a big house']);
  await page.keyboard.press('Escape');
  await page.waitForSelector('#GridCloudAsker', { state: 'detached' });
  assert.strictEqual(await page.locator('.GridCloudPrompt').count(), 0);
  assert.match(await page.getAttribute('#GridCloud', 'class'), /\bborderCloud\b/);
  await page.reload();
  await page.waitForSelector('.GridCloudItem');
  assert.deepStrictEqual(await words(page), ['joy', 'a big house']);
  assert.deepStrictEqual(await page.evaluate(() => localStorage.BelriniaGridCloudBorder), '{"type":"System.Boolean","value":true}');
  assertNoErrors(page);
});

test('a stored "no border" choice keeps the cloud borderless', async () => {
  const s = await startServer();
  const page = await openCloud(s, { localStorage: { BelriniaGridCloudBorder: 'false' } });
  assert.doesNotMatch(await page.getAttribute('#GridCloud', 'class'), /borderCloud/);
  assertNoErrors(page);
});

test('"my visions" saves, lists, loads, fills and deletes grids kept on the server', async () => {
  const s = await startServer();
  const page = await openCloud(s);
  await add(page, ['joy', 'peace']);
  await myVisions(page);
  assert.deepStrictEqual(await texts(page, '#CurrentGrid li .text'), ['joy', 'peace']);
  // The pop-up's copy of its opener sits where the opener is.
  const box = sel => page.locator(sel).boundingBox();
  assert.strictEqual((await box('.myPopOpenerClone')).y, (await box('#GridCloudBtns #GridCloudEraseBtn')).y);
  const save = '#MyPopEditor button:has-text("save this grid")';
  page.answers = [null];
  await page.click(save);
  assert.strictEqual(await page.locator('#MyPopEditor').count(), 1);
  page.answers = ['dreams'];
  await page.click(save);
  await page.waitForSelector('#MyPopEditor', { state: 'detached' });
  while (!(await s.store()).topics['/PnxTools/Grids']) await page.waitForTimeout(50);
  await myVisions(page);
  await page.click('#MyPopEditor button:has-text("erase the cloud")');
  assert.deepStrictEqual(await words(page), []);
  await add(page, ['love', 'hope']);
  await page.reload();
  await page.waitForSelector('.GridCloudItem');
  await myVisions(page);
  await page.waitForSelector('#LoadGrid li');
  assert.deepStrictEqual(await texts(page, '#LoadGrid li .text'), ['dreams2']);

  const from = await page.locator('#CurrentGrid li:has-text("hope")').boundingBox();
  const to = await page.locator('#LoadGrid li').boundingBox();
  await page.mouse.move(from.x + 40, from.y + 7);
  await page.mouse.down();
  await page.mouse.move(from.x + 50, from.y + 20, { steps: 3 });
  await page.mouse.move(to.x + 40, to.y + 7, { steps: 10 });
  await page.mouse.up();
  await page.waitForSelector('#LoadGrid li:has-text("dreams3")');
  while ((await grids(s)).dreams.items.length < 3) await page.waitForTimeout(50);
  assert.deepStrictEqual((await grids(s)).dreams.items, ['joy', 'peace', 'hope']);

  await askDelete(page, '#CurrentGrid li:has-text("love")');
  await page.click('.askDeleteDiv .cancel');
  assert.deepStrictEqual(await texts(page, '#CurrentGrid li .text'), ['love', 'hope']);
  await askDelete(page, '#CurrentGrid li:has-text("love")');
  await page.click('.askDeleteDiv .ok');
  assert.deepStrictEqual(await texts(page, '#CurrentGrid li .text'), ['hope']);
  assert.deepStrictEqual(await words(page), ['hope']);

  await page.click('#LoadGrid li');
  await page.waitForFunction(() => document.querySelectorAll('.GridCloudItem').length === 3);
  assert.deepStrictEqual(await words(page), ['joy', 'peace', 'hope']);
  await askDelete(page, '#LoadGrid li');
  await page.keyboard.press('Escape');
  assert.strictEqual(await page.locator('.askDeleteDiv').count(), 0);
  assert.strictEqual(await page.locator('#LoadGrid li').count(), 1);
  await askDelete(page, '#LoadGrid li');
  await page.click('.askDeleteDiv .ok');
  assert.strictEqual(await page.locator('#LoadGrid li').count(), 0);
  // Deleting the loaded grid erases the cloud too.
  assert.deepStrictEqual(await words(page), []);
  while (Object.keys(await grids(s)).length) await page.waitForTimeout(50);
  assertNoErrors(page);
});

test('deleting an item of a named grid saves that grid without asking its name; it keeps its items', async () => {
  const s = await startServer();
  const page = await openCloud(s);
  const save = async name => {
    await myVisions(page);
    page.answers = [name];
    await page.click('#MyPopEditor button:has-text("save this grid")');
    await page.waitForSelector('#MyPopEditor', { state: 'detached' });
  };
  await add(page, ['sun', 'sea']);
  await save('summer');
  await myVisions(page);
  await page.click('#MyPopEditor button:has-text("erase the cloud")');
  await add(page, ['joy', 'peace']);
  await save('dreams');
  await myVisions(page);
  await askDelete(page, '#CurrentGrid li:has-text("joy")');
  await page.keyboard.press('Enter');
  while ((await grids(s)).dreams.items.length > 1) await page.waitForTimeout(50);
  assert.deepStrictEqual(await texts(page, '#CurrentGrid label.items'), ['items in current grid "dreams"']);
  assert.deepStrictEqual(page.answers, []);
  // Loading another grid into the cloud and saving the grids again leaves "dreams" as it was.
  await page.click('#LoadGrid li:has-text("summer")');
  await page.waitForFunction(() => document.querySelectorAll('.GridCloudItem').length === 2);
  await askDelete(page, '#LoadGrid li:has-text("summer")');
  await page.click('.askDeleteDiv .ok');
  while ((await grids(s)).summer) await page.waitForTimeout(50);
  assert.deepStrictEqual((await grids(s)).dreams.items, ['peace']);
  assertNoErrors(page);
});
