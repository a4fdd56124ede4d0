/*
 * Code-behind for a page that lists, adds and flags as deleted the expense entries of one expense
 * category, and only for sessions holding a StaffID. Page_Load opens a MySQL connection through
 * CDBUtil and keeps it in conn for the whole request, where Page_Unload closes it. On the first
 * request it fills the category list, runs a delete when the query string has act=d, and then
 * renders the entry table. The chosen category travels between requests in the Cat query
 * parameter, which the delete links carry back to this page. Adding takes a write lock on the
 * table, takes the next ID from the current maximum, inserts the row and renders the table again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;

using MySql.Data.MySqlClient;

using POSMySQL.POSControl;

public class ExpenseData : Page, System.Web.SessionState.IRequiresSessionState
{
    protected DropDownList ddlExpenseCategory;
    protected TextBox txtExpenseData;
    protected Button btnAddExpenseData;
    protected HtmlGenericControl tbContent;
    protected HtmlForm form1;

    private CDBUtil dbUtil = new CDBUtil();
    private MySqlConnection conn = new MySqlConnection();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Requests without a StaffID in session get no connection and are redirected to the login
        // page.
        if (Session["StaffID"] != null)
        {
            conn = dbUtil.EstablishConnection();
            if (!IsPostBack)
            {
                BindExpenseCategoryDDL();
            }

            // The delete runs before the table is built, so the row it flags is already missing
            // from the rendered list.
            if (Request.Params.Get("act") != null)
            {
                switch (Request.Params.Get("act"))
                {
                    case "d":
                        DeleteExpenseData();
                        break;
                    default:
                        break;
                }
            }

            GenExpenseDataHtmlTable();
        }
        else
        {
            Response.Redirect("../Login.aspx");
        }
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        conn.Close();
    }

    /// <summary>
    /// Binding all expense categories into the Expense Category DDL
    /// </summary>
    protected void BindExpenseCategoryDDL()
    {
        ddlExpenseCategory.DataSource = GetExpenseCategory();
        ddlExpenseCategory.DataTextField = "ExpenseCategoryName";
        ddlExpenseCategory.DataValueField = "ExpenseCategoryID";
        ddlExpenseCategory.DataBind();

        // The selection is set only when Cat matches an existing item, so an unknown value keeps
        // the default first category.
        if (ddlExpenseCategory.Items.FindByValue(Request.Params.Get("Cat")) != null)
        {
            ddlExpenseCategory.SelectedValue = Request.Params.Get("Cat");
        }
    }

    protected void GenExpenseDataHtmlTable()
    {
        StringBuilder sb = new StringBuilder();
        DataTable data = GetExpenseData();

        sb.Append("<table width=\"90%\" class=\"blue\">");
        sb.Append("<tr>");
        sb.Append("<th class=\"smallTdHeader\">#</th><th class=\"smallTdHeader\">Expense</th><th>&nbsp;</th>");
        sb.Append("</tr>");
        sb.Append("<tbody>");
        for (int i = 0; i < data.Rows.Count; i++)
        {
            string expenseName = Convert.ToString(data.Rows[i]["ExpenseName"]);
            sb.Append("<tr class=\"data\">");
            sb.Append("<td style=\"width:4%; text-align:right;\" class=\"smalltext\">" + (i + 1) + "</td>");
            sb.Append("<td class=\"smalltext\">" + HttpUtility.HtmlEncode(expenseName) + "</td>");
            sb.Append("<td style=\"text-align:center; width:10%;\" class=\"smalltext\">");
            // The name is first JavaScript-encoded and then attribute-encoded because it sits
            // inside a script string inside an HTML attribute. The link carries the current
            // category as Cat so that the same category is selected again after the delete reloads
            // the page.
            sb.Append("<a href=\"#\" onclick=\"if(confirm('Do you want to delete " + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(expenseName)) + " ? ')) window.location='ExpenseData.aspx?act=d&ExpId=" + data.Rows[i]["ExpenseDataID"] + "&Cat=" + ddlExpenseCategory.SelectedValue + "';\"><img src=\"../images/Backoffice/delete.png\" /></a>");
            sb.Append("</td>");
            sb.Append("</tr>");
        }
        sb.Append("</tbody>");
        sb.Append("</table>");


        tbContent.InnerHtml = sb.ToString();
    }

    protected int GetNextExpenseDataID()
    {
        int maxId = 0;
        // The ID is the largest existing ID plus one, for example 42 when the maximum is 41. On an
        // empty table MAX gives NULL, maxId stays 0, and the result is 1.
        string sql = "SELECT MAX(ExpenseDataID) AS MaxExpenseID FROM expensedata";
        MySqlCommand cmd = new MySqlCommand(sql, conn);
        using (MySqlDataReader reader = cmd.ExecuteReader())
        {
            if (reader.Read())
            {
                if (reader["MaxExpenseID"] != DBNull.Value)
                {
                    maxId = Convert.ToInt32(reader["MaxExpenseID"]);
                }
            }
        }
        return maxId + 1;
    }

    /// <summary>
    /// ASP.NET runs this handler after Page_Load has already rendered the table, so the table is
    /// built again at the end to include the new row.
    /// </summary>
    protected void btnExpense_Click(object sender, EventArgs e)
    {
        if (txtExpenseData.Text != "")
        {
            // The write lock keeps other sessions from inserting between reading the maximum ID
            // and inserting the row, and finally releases it even if the insert throws.
            new MySqlCommand("LOCK TABLES expensedata WRITE", conn).ExecuteNonQuery();
            try
            {
                int nextId = GetNextExpenseDataID();
                // Values are given by position with no column list, so they must follow the
                // table's column order, and the last two are always 0.
                string sql = "INSERT INTO expensedata \n" 
                           + "  VALUES (@ExpenseDataID, @ExpenseCategoryID, "
                           + "@ExpenseName, 0, 0)";
                

                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@ExpenseDataID", nextId);
                cmd.Parameters.AddWithValue("@ExpenseCategoryID", ddlExpenseCategory.SelectedValue);
                cmd.Parameters.AddWithValue("@ExpenseName", txtExpenseData.Text.Trim());
                cmd.ExecuteNonQuery();
            }
            finally
            {
                new MySqlCommand("UNLOCK TABLES", conn).ExecuteNonQuery();
            }
        }
        // The text box is cleared even when nothing was added.
        txtExpenseData.Text = "";

        GenExpenseDataHtmlTable();
    }

    protected void DeleteExpenseData()
    {
        // Flag the row as deleted instead of removing it from the database
        string sql = "UPDATE expensedata SET Deleted=1 WHERE ExpenseDataID=@ExpenseDataID";
        MySqlCommand cmd = new MySqlCommand(sql, conn);
        // ExpId comes straight from the query string and is bound as a parameter value.
        cmd.Parameters.AddWithValue("@ExpenseDataID", Request.Params.Get("ExpId"));
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Get all expense category
    /// </summary>
    protected DataTable GetExpenseCategory()
    {
        string sql = "SELECT * FROM expensecategory WHERE Deleted=0";
        return dbUtil.List(sql, conn);
    }

    /// <summary>
    /// Get all expense data based on selected category id
    /// </summary>
    protected DataTable GetExpenseData()
    {
        // Rows flagged with Deleted=1 by DeleteExpenseData are left out here.
        string sql = "SELECT * FROM expensedata WHERE ExpenseCategoryID=@ExpenseCategoryID AND Deleted=0";

        MySqlCommand cmd = new MySqlCommand(sql, conn);
        cmd.Parameters.AddWithValue("@ExpenseCategoryID", ddlExpenseCategory.SelectedValue);
        DataTable data = new DataTable();
        using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
        {
            adapter.Fill(data);
        }
        return data;
    }
}
