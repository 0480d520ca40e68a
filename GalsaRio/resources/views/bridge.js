// The page side of the bridge. The add-in runs scripts that call
// _phoneInteractor.emitAction(action, args); the page calls the add-in through
// _pluginInteractor.emitAction(method, json), which the add-in registers. An async method
// answers with the payload's callbackId as the action.
var callbacks = {};
var nextCallbackId = 1;

function callAddIn(method, payload, callback) {
    payload = payload || {};
    if (callback) {
        payload.callbackId = 'cb' + (nextCallbackId++);
        callbacks[payload.callbackId] = callback;
    }
    return _pluginInteractor.emitAction(method, JSON.stringify(payload));
}

var _phoneInteractor = {
    emitAction: function (action, args) {
        if (callbacks[action]) {
            var callback = callbacks[action];
            delete callbacks[action];
            callback(args);
            return;
        }
        var line = document.createElement('div');
        line.textContent = action + ' ' + JSON.stringify(args);
        document.getElementById('log').appendChild(line);
    }
};
