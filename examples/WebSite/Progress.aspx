<%@ Page Language="C#" %>
<script runat="server">
    // the server task: ten steps, each reported to the bar; the Stop button ends it early
    void ProgressBar1_RunTask(object sender, VELTELIX.Web.ProgressTaskEventArgs e)
    {
        for (int step = 1; step <= 10 && !e.IsStopped; step++)
        {
            System.Threading.Thread.Sleep(300);
            e.UpdateProgress(step * 10, "Step " + step + " of 10");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8">
    <title>VELTELIX.Web - ProgressBar running a server task</title>
    <script type="text/javascript">
        function onProgress(bar, text) { document.getElementById('taskText').innerHTML = text; }
        function onTaskDone(bar, text) { document.getElementById('taskText').innerHTML = 'Done: ' + text; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <eo:ScriptManager runat="server" ID="ScriptManager1" />
        <h3>ProgressBar</h3>
        <eo:ProgressBar runat="server" ID="ProgressBar1" Width="300px" Height="20px" ShowPercentage="true" IndicatorColor="#336699"
            BorderStyle="Solid" BorderWidth="1px" BorderColor="Gray" StartTaskButton="btnStart" StopTaskButton="btnStop"
            ClientSideOnValueChanged="onProgress" ClientSideOnTaskDone="onTaskDone" OnRunTask="ProgressBar1_RunTask" />
        <div id="taskText">Not started</div>
        <asp:Button runat="server" ID="btnStart" Text="Start" />
        <asp:Button runat="server" ID="btnStop" Text="Stop" />
        <p><input type="text" id="txtBelow" value="a field below the bar" /></p>
    </form>
</body>
</html>
