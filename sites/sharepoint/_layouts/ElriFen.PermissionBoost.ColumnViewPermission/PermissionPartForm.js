// A rule part's form (PermissionPartForm.aspx, ColumnViewPermissionPartForm.aspx, PermissionBatchForm.aspx): a grant's
// condition switch and the result of a condition's Test (ConditionControl's callback, answered as
// {ExpressionValidatorID, FailureLabelID, WarningLabelID, ErrorMessage, Successed}).
function ElriFen_PU_EnableOrDisableCondition(checkBoxId, conditionPanelId) {
    var checkBox = document.getElementById(checkBoxId);
    var panel = document.getElementById(conditionPanelId);
    if (checkBox && panel) panel.style.display = checkBox.checked ? "" : "none";
}

function ElriFen_PG_TestCondidtion(result, context) {
    var data = eval("(" + result + ")");
    var success = document.getElementById(data.WarningLabelID);
    var failure = document.getElementById(data.FailureLabelID);
    var validator = document.getElementById(data.ExpressionValidatorID);
    if (validator) validator.style.display = "none";
    if (success) {
        success.innerText = data.Successed ? data.ErrorMessage : "";
        success.style.display = data.Successed ? "" : "none";
    }
    if (failure) {
        failure.innerText = data.Successed ? "" : data.ErrorMessage;
        failure.style.color = "red";
        failure.style.display = data.Successed ? "none" : "";
    }
}
