// Fills a table from a grid action's JSON (a data source result: Data, Total). cols: [field, ...];
// link(item) gives extra HTML for a row (its actions).
function grid(tableId, url, cols, pick, link) {
    var x = new XMLHttpRequest();
    x.open('GET', url + (url.indexOf('?') < 0 ? '?' : '&') + 'page=1&pageSize=100');
    x.onload = function () {
        var json = JSON.parse(x.responseText), result = pick ? pick(json) : json, html = '<tr>';
        cols.forEach(function (c) { html += '<th>' + c + '</th>'; });
        html += '<th></th></tr>';
        result.Data.forEach(function (item) {
            html += '<tr>';
            cols.forEach(function (c) { html += '<td>' + (item[c] === null || item[c] === undefined ? '' : item[c]) + '</td>'; });
            html += '<td>' + (link ? link(item, json) : '') + '</td></tr>';
        });
        document.getElementById(tableId).innerHTML = html + '<tr><td colspan="99">Total: ' + result.Total + '</td></tr>';
    };
    x.send();
}
// The links of a row's actions (UserMachinesJson: ItemActions per id, Actions with their routes).
function actions(id, json) {
    return (json.ItemActions[id] || []).map(function (a) {
        var action = json.Actions.filter(function (u) { return u.UserActionId === a; })[0];
        if (!action) return '';
        var route = action.ActionRoute, sep = route.indexOf('?') < 0 ? '?' : '&';
        if (action.AppendItems) route += sep + 'itemIds=' + id + '&userActionId=' + encodeURIComponent(a);
        return '<a href="' + route + '">' + action.Text + '</a>';
    }).join(' ');
}
