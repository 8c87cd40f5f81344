/* Script of the protectors that show the protector page (EmailProtectorBase); the dialog itself is
   in EmailEncoder.js. */
