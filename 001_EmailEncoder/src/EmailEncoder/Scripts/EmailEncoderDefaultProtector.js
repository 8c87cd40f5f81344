/* Script of the default protector, which decodes its links in the browser. */
