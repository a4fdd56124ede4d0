<%@ Page Language="C#" Inherits="ExpenseData" %>
<!DOCTYPE html>
<html>
<head><title>Expense Data</title></head>
<body>
<form id="form1" runat="server">
  <asp:DropDownList ID="ddlExpenseCategory" runat="server" AutoPostBack="true" />
  <asp:TextBox ID="txtExpenseData" runat="server" />
  <asp:Button ID="btnAddExpenseData" runat="server" Text="Add" OnClick="btnExpense_Click" />
  <div id="tbContent" runat="server"></div>
</form>
</body>
</html>
