/* EmailEncoder client script. The page runs "var smwee = new emailEncoder(basePath, addTitle, disableAjax)".
   Once the page has loaded, a click on an encoded link opens the protector page in a dialog (unless
   disableAjax is set, when the link is simply followed). The forms in the dialog post back through
   submitEEMailForm, and hideEEDialog closes it. */
function emailEncoder(basePath, addTitle, disableAjax) {
    var self = this;
    this.basePath = basePath;
    this.addTitle = addTitle;
    this.disableAjax = disableAjax;
    this.protectorUrl = basePath + 'EmailEncoder/EmailProtector.aspx?';
    if (document.readyState == 'complete') {
        this.init();
    } else {
        window.addEventListener('load', function () { self.init(); });
    }
}

emailEncoder.prototype.init = function () {
    var self = this;
    var links = document.getElementsByTagName('a');
    for (var i = 0; i < links.length; i++) {
        var href = links[i].getAttribute('href') || '';
        var query = href.indexOf('?') >= 0 ? href.substring(href.indexOf('?') + 1) : '';
        if (this.decodeDefaultLink && /(^|&)m=/.test(query)) {
            links[i].setAttribute('href', this.decodeDefaultLink(query));
        } else if (/(^|&)s=/.test(query) && /(^|&)e=/.test(query)) {
            if (!this.disableAjax) links[i].onclick = (function (q) { return function () { self.showEEDialog(q); return false; }; })(query);
        }
    }
};

emailEncoder.prototype.showEEDialog = function (query) {
    this.load('GET', this.protectorUrl + query + '&js=true', null);
};

/* Posts the dialog's form with the link query. The fields whose ids are given are also posted
   under the server names that their ids stand for ("a_b" is "a$b"). */
emailEncoder.prototype.submitEEMailForm = function (query, subjectId, messageId, senderId, inputId, valueId) {
    var form = document.getElementById('eeDialog').getElementsByTagName('form')[0];
    var data = [];
    var add = function (name, value) { data.push(encodeURIComponent(name) + '=' + encodeURIComponent(value)); };
    for (var i = 0; i < form.elements.length; i++) {
        var field = form.elements[i];
        if (field.name && field.type != 'submit' && field.type != 'button' && field.type != 'image') add(field.name, field.value);
    }
    var ids = [subjectId, messageId, senderId, inputId, valueId];
    for (var j = 0; j < ids.length; j++) {
        var element = ids[j] && document.getElementById(ids[j]);
        if (element && element.name != ids[j].replace(/_/g, '$')) add(ids[j].replace(/_/g, '$'), element.value);
    }
    this.load('POST', this.protectorUrl + query + '&js=true', data.join('&'));
};

emailEncoder.prototype.load = function (method, url, body) {
    var self = this;
    var request = new XMLHttpRequest();
    request.open(method, url, true);
    if (body != null) request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    request.onload = function () { self.showContent(request.responseText); };
    request.send(body);
};

/* Shows the protector page's form in the dialog and runs its "eeInitScript" scripts. */
emailEncoder.prototype.showContent = function (html) {
    var dialog = document.getElementById('eeDialog');
    if (!dialog) {
        dialog = document.createElement('div');
        dialog.id = 'eeDialog';
        document.body.appendChild(dialog);
    }
    var page = document.createElement('div');
    page.innerHTML = html.replace(/^[\s\S]*?<body[^>]*>|<\/body>[\s\S]*$/gi, '');
    var form = page.getElementsByTagName('form')[0];
    dialog.innerHTML = '';
    dialog.appendChild(form || page);
    if (form) form.onsubmit = function () { return false; };
    var scripts = dialog.getElementsByTagName('script');
    for (var i = 0; i < scripts.length; i++) {
        if (scripts[i].text.indexOf('eeInitScript') >= 0) eval(scripts[i].text);
    }
};

emailEncoder.prototype.hideEEDialog = function () {
    var dialog = document.getElementById('eeDialog');
    if (dialog) dialog.parentNode.removeChild(dialog);
    document.onkeydown = null;
};
