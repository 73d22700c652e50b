/*
 * Groups content and token pairs into lines using a three-state machine driven by each token's
 * Kind. AddContent appends pairs to a pending list and calls Flush when a line ends. Flush packs
 * the pending pairs into a TokenLine, queues it and resets the state to Idle. Dequeue returns the
 * finished lines oldest first.
 */
using System.Collections.Generic;
namespace Pdf.Internal{
class LineBuilder{
enum BuildState{
Idle,
Open,
Body,
}
List<TokenLine> completedLines;
public void AddContent(VELTELIX.Pdf.Acm.AcmContent content,Token token){
// A null token ends the current line; if nothing is pending, Flush queues no line.
if(token==null){
Flush();
return;
}
if(state==BuildState.Idle){
switch(token.Kind){
case TrimMode.Left:
case TrimMode.Right:
pending.Add(new PendingItem(content,token));
state=BuildState.Open;
break;
// Any kind other than Left or Right makes a one-item line at once.
default:
pending.Add(new PendingItem(content,token));
Flush();
break;
}
}
else if(state==BuildState.Open){
switch(token.Kind){
case TrimMode.Left:
case TrimMode.Right:
case TrimMode.Both:
pending.Add(new PendingItem(content,token));
// Only an inline block with Right or Both moves the state to Body, and Both also ends the line.
if(content is VELTELIX.Pdf.Acm.AcmInlineBlock&&(token.Kind==TrimMode.Right||token.Kind==TrimMode.Both)){
state=BuildState.Body;
if(token.Kind==TrimMode.Both)
Flush();
}
break;
case TrimMode.None:
pending.Add(new PendingItem(content,token));
state=BuildState.Body;
break;
}
}
else if(state==BuildState.Body){
switch(token.Kind){
case TrimMode.Both:
pending.Add(new PendingItem(content,token));
Flush();
break;
case TrimMode.Left:
case TrimMode.Right:
// The current line ends here, and the recursive call handles the token again from Idle, so it
// opens the next line.
Flush();
AddContent(content,token);
break;
case TrimMode.None:
pending.Add(new PendingItem(content,token));
break;
}
}
}
public TokenLine Dequeue(){
if(completedLines!=null&&completedLines.Count>0){
var line=completedLines[0];
completedLines.RemoveAt(0);
return line;
}
return null;
}
void Flush(){
TokenLine line=null;
if(pending.Count>0){
var item=pending[0];
if(pending.Count==1){
line=new TokenLine(new TokenRun[]{new TokenRun(item.Content,new Token[]{item.Part})});
}
else{
var runs=new List<TokenRun>();
VELTELIX.Pdf.Acm.AcmContent currentContent=null;
List<Token>currentTokens=null;
for(int i=0;i<pending.Count;i++){
item=pending[i];
// Items next to each other with the same Content share one run, so contents A, A, B give a
// two-token run for A and a one-token run for B.
if(item.Content!=currentContent){
if(currentTokens!=null)
runs.Add(new TokenRun(currentContent,currentTokens.ToArray()));
currentTokens=new List<Token>();
currentContent=item.Content;
}
currentTokens.Add(item.Part);
}
if(currentTokens!=null)
runs.Add(new TokenRun(currentContent,currentTokens.ToArray()));
line=new TokenLine(runs.ToArray());
}
pending.Clear();
state=BuildState.Idle;
if(line!=null){
if(completedLines==null)
completedLines=new List<TokenLine>();
completedLines.Add(line);
}
}
}
public int PendingCount{
get{
return pending.Count;
}
}
BuildState state=BuildState.Idle;
List<PendingItem> pending=new List<PendingItem>();
class PendingItem{
public Token Part;
public VELTELIX.Pdf.Acm.AcmContent Content;
public PendingItem(VELTELIX.Pdf.Acm.AcmContent content,Token part){
Content=content;
Part=part;
}
}
}
}
