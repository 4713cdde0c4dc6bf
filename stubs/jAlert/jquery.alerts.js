// Stand-in for the jQuery Alert Dialogs plugin (jquery.alerts.js), which no registry serves.
// Only jAlert(message, title[, callback]): shows the message (HTML allowed) with its title and
// a button that closes it, through jquery-ui's dialog (npm package jquery-ui-dist).
function jAlert(message, title, callback) {
    jQuery('<div class="jalert-mensaje"></div>').html(message).dialog({
        title: title,
        modal: true,
        buttons: [{ text: 'Aceptar', click: function () { jQuery(this).dialog('close'); } }],
        close: function () {
            jQuery(this).dialog('destroy').remove();
            if (callback) callback(true);
        }
    });
}
