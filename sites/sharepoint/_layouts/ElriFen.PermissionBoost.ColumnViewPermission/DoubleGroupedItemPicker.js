// The edit form's double grouped item picker (DoubleGroupedItemPicker): moves columns from the candidates to list 1
// (read only) or list 2 (hidden) and back, and keeps the hidden fields "<picker>_data1" and "_data2" (the ids one a
// line) in step with the two lists.
function DoubleGroupedItemPicker_Initialize(candidateId, result1Id, result2Id, add1Id, remove1Id, add2Id, remove2Id, data1Id, data2Id) {
    var candidate = document.getElementById(candidateId);
    var result1 = document.getElementById(result1Id);
    var result2 = document.getElementById(result2Id);
    var data1 = document.getElementById(data1Id);
    var data2 = document.getElementById(data2Id);
    if (!candidate || !result1 || !result2 || !data1 || !data2) return;

    var save = function () {
        var pairs = [[result1, data1], [result2, data2]];
        for (var p = 0; p < pairs.length; p++) {
            var ids = [];
            for (var i = 0; i < pairs[p][0].options.length; i++) ids.push(pairs[p][0].options[i].value);
            pairs[p][1].value = ids.join("\n");
        }
    };
    var move = function (from, to) {
        var moved = [];
        for (var i = 0; i < from.options.length; i++) {
            if (from.options[i].selected) moved.push(from.options[i]);
        }
        for (var j = 0; j < moved.length; j++) {
            moved[j].selected = false;
            to.appendChild(moved[j]);
        }
        save();
        return false;
    };
    var wire = function (id, from, to) {
        var button = document.getElementById(id);
        if (button) button.onclick = function () { return move(from, to); };
    };
    wire(add1Id, candidate, result1);
    wire(remove1Id, result1, candidate);
    wire(add2Id, candidate, result2);
    wire(remove2Id, result2, candidate);
    save();
}
