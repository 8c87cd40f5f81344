/* Script of the protectors that show the protector page (EmailProtectorBase). */
