<%-- Stand-in for the back office's sign-in page: no password, no staff table. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(Request.Params.Get("StaffID")))
        {
            Session["StaffID"] = Request.Params.Get("StaffID");
            Response.Redirect("ExpenseData.aspx");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
<form method="post" action="Login.aspx">
  Staff ID <input name="StaffID" /> <input type="submit" value="Sign in" />
</form>
</body>
</html>
