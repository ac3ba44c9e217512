<%@ Page Language="C#" Inherits="Example.DefaultPage" %>
<html>
<body>
  <form runat="server">
    <h1><asp:Literal ID="title" runat="server" /></h1>
    <asp:CheckBoxList ID="dbs" runat="server" RepeatDirection="Horizontal" />
    <asp:TextBox ID="q" runat="server" />
    <asp:Button ID="search" runat="server" Text="Search" />
    <asp:Literal ID="result" runat="server" EnableViewState="false" />
  </form>
</body>
</html>
