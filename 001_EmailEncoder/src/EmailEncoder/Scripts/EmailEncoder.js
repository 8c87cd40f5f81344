/* EmailEncoder client script: the page's "new emailEncoder(basePath, addTitle, disableAjax)". */
function emailEncoder(basePath, addTitle, disableAjax) {
    this.basePath = basePath;
    this.addTitle = addTitle;
    this.disableAjax = disableAjax;
}
