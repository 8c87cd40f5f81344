/* Script of the default protector: its links carry the address in m, each byte xor-ed with 90 and
   written as two hex digits in the page's encoding (contentEncoding), and are decoded here. */
emailEncoder.prototype.decodeDefaultLink = function (query) {
    var m = /(?:^|&)m=([0-9a-f]*)/i.exec(query)[1];
    var encoding = /(?:^|&)contentEncoding=([^&]*)/i.exec(query);
    var escaped = '';
    for (var i = 0; i < m.length; i += 2) {
        escaped += '%' + ('0' + (parseInt(m.substr(i, 2), 16) ^ 90).toString(16)).slice(-2);
    }
    return !encoding || /utf-?8/i.test(encoding[1]) ? decodeURIComponent(escaped) : unescape(escaped);
};
