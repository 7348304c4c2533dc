<%@ Page language="c#" Codebehind="WebForm1.aspx.cs" AutoEventWireup="false" Inherits="TEST4.WebForm1" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>WebForm1</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<P>資料表名稱：<asp:TextBox id="TextBox1" runat="server"></asp:TextBox>
				<asp:Button id="Button3" runat="server" Text="App資料表欄位"></asp:Button></P>
			<P>查詢日期起始：<asp:TextBox id="TextBox2" runat="server"></asp:TextBox>
				查詢日期終止：<asp:TextBox id="TextBox3" runat="server"></asp:TextBox>
				<asp:Button id="Button8" runat="server" Text="清除"></asp:Button></P>
			<P>eems資料表：<asp:DropDownList id="DropDownList2" runat="server">
					<asp:ListItem Value="Toxic">Toxic</asp:ListItem>
					<asp:ListItem Value="penalty">penalty</asp:ListItem>
				</asp:DropDownList>
				<asp:Button id="Button4" runat="server" Text="eems資料"></asp:Button>
				<asp:Button id="Button9" runat="server" Text="eems Toxic資料"></asp:Button></P>
			<P>eipms資料表：<asp:DropDownList id="DropDownList1" runat="server">
					<asp:ListItem Value="0">Criminate</asp:ListItem>
				</asp:DropDownList>
				<asp:Button id="Button5" runat="server" Text="eipms欄位"></asp:Button>
				<asp:Button id="Button11" runat="server" Text="Criminate語法"></asp:Button></P>
			<P>代碼：<asp:TextBox id="TextBox4" runat="server"></asp:TextBox>
				<asp:Button id="Button12" runat="server" Text="確定"></asp:Button>
				<asp:Button id="Button10" runat="server" Text="返回"></asp:Button></P>
			<asp:Panel id="Panel1" runat="server" Visible="False">
				<asp:Button id="Button6" runat="server" Text="Toxic傳入Audit1"></asp:Button>
				<asp:Button id="Button7" runat="server" Text="Penalty傳入Punish1"></asp:Button>
			</asp:Panel>
			<P><asp:Label id="Label1" runat="server"></asp:Label></P>
			<asp:DataGrid id="DataGrid1" runat="server"></asp:DataGrid>
		</form>
	</body>
</HTML>
