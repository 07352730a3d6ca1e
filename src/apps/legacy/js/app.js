// The TV remote's Return key (10009) leaves the app.
document.addEventListener('keydown', function (event) {
    if (event.keyCode === 10009) tizen.application.getCurrentApplication().exit();
});
