// Stand-in for the Script# runtime's JavaScript side: the generic calls the C# stubs make into
// the page (jQuery, jQuery UI, DOM, canvas) through [JSImport].
export function global() { return globalThis; }
// A JS function can't cross to C# as a value: it crosses as null (C# calls functions by path), and a
// C# delegate crosses to JS boxed as { __fn: function }, unboxed wherever it is handed on.
const out = v => typeof v === 'function' ? null : v;
const un = v => v != null && typeof v === 'object' && typeof v.__fn === 'function' ? v.__fn : v;
const unAll = a => a.map(un);
function resolve(path) {
    let owner = globalThis, f = globalThis;
    for (const k of path.split('.')) { owner = f; f = f[k]; }
    return [owner, f];
}
export function get(o, k) { return o == null ? undefined : out(o[k]); }
export function set(o, k, v) { o[k] = un(v); }
export function call(o, m, args) { return out(o[m].apply(o, unAll(args))); }
export function callPath(path, args) { const [owner, f] = resolve(path); return out(f.apply(owner, unAll(args))); }
export function newObject() { return {}; }
export function newArray() { return []; }
export function push(a, v) { a.push(un(v)); }
export function keys(o) { return Object.keys(o); }
export function fn(cb) { return { __fn: function (...a) { const c = { args: a.map(out), self: out(this), ret: undefined }; cb(c); return un(c.ret); } }; }
export function kind(v) {
    if (v == null) return 'null';
    const $ = globalThis.jQuery;
    if (typeof v === 'function') return 'function';
    if (typeof v !== 'object') return typeof v;
    if ($ && v instanceof $) return 'jquery';
    if ($ && v instanceof $.Event) return 'event';
    if (v === v.window) return 'window';
    if (v.nodeType === 9) return 'document';
    if (v.nodeType) return 'element';
    if (Array.isArray(v)) return 'array';
    if (typeof Event !== 'undefined' && v instanceof Event) return 'event';
    return 'object';
}
export function literal(code, args) {
    return out(new Function('a', 'return (' + code.replace(/\{(\d+)\}/g, 'a[$1]') + ');')(unAll(args)));
}
export function evaluate(code) { return out((0, eval)(code)); }
export function toJson(v) { return JSON.stringify(v); }
// The code was written for jQuery before 3.5, which expanded self-closed tags such as
// `<canvas .../>`; jQuery's upgrade guide restores that with this prefilter.
if (globalThis.jQuery) jQuery.htmlPrefilter = h => h.replace(/<(?!area|br|col|embed|hr|img|input|link|meta|param)(([a-z][^\/\0>\x20\t\r\n\f]*)[^>]*)\/>/gi, '<$1></$2>');
