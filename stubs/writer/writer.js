// Stand-in for a court reporter's steno writer: writes each line of a text file to a serial port the way a
// writer's realtime output does, in the Bridge protocol (the default) or as CaseView text. No packages needed.
//   node writer.js PORT FILE [bridge|caseview]
// PORT is any path that fs opens, for example \\.\COM41 on Windows (the other end of the pair the program reads).
const fs = require('fs');

const STX = 0x02;
const ETX = 0x03;
const BACKSPACE = 0x08;
const CR = 0x0d;
const LINES_PER_PAGE = 25;
const CHARACTER_PAUSE_MS = 40;

const [port, file, mode = 'bridge'] = process.argv.slice(2);
if (!port || !file || !['bridge', 'caseview'].includes(mode)) {
    console.error('usage: node writer.js PORT FILE [bridge|caseview]');
    process.exit(1);
}

const sleep = ms => new Promise(resolve => setTimeout(resolve, ms));

function command(letter, ...args) {
    return Buffer.from([STX, letter.charCodeAt(0), ...args, ETX]);
}

// STX T hour minute second frame ETX, from the clock (frames are hundredths of a second)
function timeCommand() {
    const now = new Date();
    return command('T', now.getHours(), now.getMinutes(), now.getSeconds(), Math.floor(now.getMilliseconds() / 10));
}

function characterBytes(code) {
    if (mode === 'bridge' && code === BACKSPACE) return command('D');
    return Buffer.from([code]);
}

async function main() {
    const lines = fs.readFileSync(file, 'latin1').split(/\r?\n/);
    if (lines[lines.length - 1] === '') lines.pop();
    const fd = fs.openSync(port, 'w');

    for (let index = 0; index < lines.length; index++) {
        if (mode === 'bridge') {
            const lineNumber = index % LINES_PER_PAGE + 1;
            if (lineNumber === 1) {
                const page = Math.floor(index / LINES_PER_PAGE) + 1;
                fs.writeSync(fd, command('P', page & 0xff, page >> 8));
            }
            fs.writeSync(fd, command('N', lineNumber));
            fs.writeSync(fd, timeCommand());
        }

        for (let i = 0; i < lines[index].length; i++) {
            fs.writeSync(fd, characterBytes(lines[index].charCodeAt(i)));
            await sleep(CHARACTER_PAUSE_MS);
        }

        if (mode === 'caseview') fs.writeSync(fd, Buffer.from([CR]));
        console.log(`line ${index + 1}: ${lines[index]}`);
    }

    fs.closeSync(fd);
}

main().catch(error => {
    console.error(error.message);
    process.exit(1);
});
