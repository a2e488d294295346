// Makes data/pinyin.dat, the table PinyinData reads (shipped beside the program under the name
// StringResources.GetString(1442) gives), from the npm package "pinyin" (4.0.0):
//   (cd /tmp/p && npm install pinyin@4.0.0 --omit=peer)
//   NODE_PATH=/tmp/p/node_modules node tools/make-pinyin-data.js data/pinyin.dat
// Layout (little-endian, strings as BinaryWriter writes them):
//   UInt16 N, N x string   toneless lower-case syllables
//   UInt16 M, M x (byte k, k x UInt16 syllable index)   polyphonic sets
//   UInt16 K, K x Int16    for U+3007..U+9FED: -1 none, < N one syllable, else N + set index
const fs = require('fs');
const pinyin = require('pinyin').default;
const FIRST = 0x3007, LAST = 0x9FED;
const syllables = [], syllableIndex = new Map(), sets = [], setIndex = new Map(), codes = [];
const indexOf = s => {
  if (!syllableIndex.has(s)) { syllableIndex.set(s, syllables.length); syllables.push(s); }
  return syllableIndex.get(s);
};
const readings = [];
for (let c = FIRST; c <= LAST; c++) {
  const r = pinyin(String.fromCharCode(c), { style: pinyin.STYLE_NORMAL, heteronym: true, segment: false })[0];
  readings.push([...new Set(r.map(s => s.toLowerCase()).filter(s => /^[a-z]+$/.test(s)))]);
}
readings.forEach(r => r.forEach(indexOf));
for (const r of readings) {
  if (r.length === 0) { codes.push(-1); continue; }
  if (r.length === 1) { codes.push(syllableIndex.get(r[0])); continue; }
  const key = r.join(',');
  if (!setIndex.has(key)) { setIndex.set(key, sets.length); sets.push(r.map(s => syllableIndex.get(s))); }
  codes.push(syllables.length + setIndex.get(key));
}
if (syllables.length + sets.length > 32767) throw new Error('too many readings for Int16');
const parts = [];
const u16 = v => { const b = Buffer.alloc(2); b.writeUInt16LE(v); parts.push(b); };
u16(syllables.length);
for (const s of syllables) parts.push(Buffer.from([s.length]), Buffer.from(s, 'ascii'));
u16(sets.length);
for (const set of sets) { parts.push(Buffer.from([set.length])); set.forEach(u16); }
u16(codes.length);
for (const v of codes) { const b = Buffer.alloc(2); b.writeInt16LE(v); parts.push(b); }
fs.writeFileSync(process.argv[2] || 'pinyin.dat', Buffer.concat(parts));
console.log(`${syllables.length} syllables, ${sets.length} sets, ${codes.length} characters`);
