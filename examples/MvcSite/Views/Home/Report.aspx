<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><title>Quarterly report</title></head>
<body>
<h1>Quarterly report</h1>
<p>Sales rose in every region.</p>
<p>Rendered by the <%: ViewData["Version"] %> filter.</p>
</body>
</html>
