// Stands for the compiled page script; the ping answer reports this file's time.
