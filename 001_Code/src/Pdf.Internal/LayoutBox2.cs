/*
 * Holds a block of token lines placed inside a rectangle with left and right indents. The
 * constructor records whether any token carries a string value. Align shifts the content start by
 * an offset computed from the summed advances of all lines, and MeasureOffset starts from that
 * position, so results differ before and after Align.
 */
using VELTELIX.Pdf;
using VELTELIX.Pdf.Acm;
using System.Drawing;
namespace Pdf.Internal{
class LayoutBox2{
LayoutBlock container;
Magnification kind;
RectangleF bounds;
float leftIndent,rightIndent;
float contentLeft,alignOffset;
float lineWidth;
TokenLine[] lines;
bool hasText;
InlineBoxBuilder lineStyle;
ContentFlow layoutContext;
internal bool IsBeyondLimit;// beyond the page limit of RenderWithLimit: not drawn
public LayoutBox2(LayoutBlock container,RectangleF bounds,float leftIndent,float rightIndent,float lineWidth,TokenLine[] lines,Magnification kind,ContentFlow layoutContext){
this.container=container;
this.bounds=bounds;
this.leftIndent=leftIndent;
this.rightIndent=rightIndent;
contentLeft=leftIndent;
this.lineWidth=lineWidth;
this.lines=lines;
this.kind=kind;
this.layoutContext=layoutContext;
if(lines!=null){
for(int lineIndex=0;lineIndex<lines.Length;lineIndex++){
var line=lines[lineIndex];
for(int runIndex=0;runIndex<line.Segments.Length;runIndex++){
var run=line.Segments[runIndex];
// Stops at the first string token; the checks after each loop exit the outer loops too.
for(int tokenIndex=0;tokenIndex<run.Tokens.Length;tokenIndex++){
var token=run.Tokens[tokenIndex];
if(token.Value is string){
hasText=true;
break;
}
}
if(hasText)
break;
}
if(hasText)
break;
}
}
}
public LayoutBlock Container{
get{
return container;
}
}
public Magnification Kind{
get{
return kind;
}
}
public RectangleF Bounds{
get{
return bounds;
}
}
public float Height{
get{
return bounds.Height;
}
}
public float LineWidth{
get{
return lineWidth;
}
}
public TokenLine[] Lines{
get{
return lines;
}
}
public float ContentLeft{
get{
return contentLeft;
}
}
public float AlignOffset{
get{
return alignOffset;
}
}
public bool HasText{
get{
return hasText;
}
}
public ContentFlow LayoutContext{
get{
return layoutContext;
}
}
public InlineBoxBuilder LineStyle{
get{
return lineStyle;
}
}
public void SetContainerAndBounds(LayoutBlock container,RectangleF bounds){
this.container=container;
this.bounds=bounds;
}
/// <summary>
/// Starts at bounds.Left plus contentLeft, adds total and pending advance of the first lineCount
/// lines (negative means all), then the first tokenCount token advances of the next line; e.g.
/// lineCount 1, tokenCount 2 adds lines[0] and two tokens of lines[1].
/// </summary>
public float MeasureOffset(int lineCount,int tokenCount){
var offset=bounds.Left+contentLeft;
if(lineCount<0)
lineCount=lines.Length;
for(int i=0;i<lineCount;i++){
var line=lines[i];
offset+=line.TotalAdvance;
offset+=line.PendingAdvance;
}
if(tokenCount>0){
TokenLine lastLine=lines[lineCount];
for(int runIndex=0;runIndex<lastLine.Segments.Length;runIndex++){
var run=lastLine.Segments[runIndex];
for(int tokenIndex=0;tokenIndex<run.Tokens.Length;tokenIndex++){
offset+=run.Tokens[tokenIndex].Advance;
tokenCount--;
if(tokenCount<=0)
break;
}
if(tokenCount<=0)
break;
}
}
return offset;
}
public void Align(AcmHorizontalAlign align){
var available=Bounds.Width-leftIndent-rightIndent;
float used=0;
for(int i=0;i<lines.Length;i++){
var line=lines[i];
used+=line.TotalAdvance;
used+=line.PendingAdvance;
}
// Center splits the free space; any other value puts all of it on the left. Example: width 200,
// indents 10 each, used 120 gives available 180, offset 30 centered, else 60.
if(align==AcmHorizontalAlign.Center)
alignOffset=(available-used)/2;
else
alignOffset=available-used;
contentLeft=leftIndent+alignOffset;
}
public void SetLineStyle(InlineBoxBuilder lineStyle){
this.lineStyle=lineStyle;
}
}
}
