// Stand-in for the tree of the Telerik.Web.UI control suite (commercial, not served by any registry here):
// a plain Web Forms control with only the members that the site's pages use.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadTreeNode
    {
        public RadTreeNode()
        {
            Attributes = new AttributeCollection(new StateBag());
            Nodes = new RadTreeNodeCollection();
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public string ImageUrl { get; set; }
        public AttributeCollection Attributes { get; private set; }
        public RadTreeNodeCollection Nodes { get; private set; }
        /// <summary>
        /// Internal in this stub, so a page cannot tick a node from code; in Telerik's RadTreeNode,
        /// Checked is a public, settable property.
        /// </summary>
        internal bool Checked { get; set; }
    }

    public class RadTreeNodeCollection : List<RadTreeNode>
    {
    }

    /// <summary>
    /// Renders the nodes nested, each with a checkbox whose value is the node's Value; keeps the nodes in
    /// view state and reads the ticks back from the post. When OnClientNodeDropping names a page function,
    /// a node can be dragged, and dropping it calls that function with the node's Value and the element
    /// it was dropped on.
    /// </summary>
    public class RadTreeView : WebControl, IPostBackDataHandler
    {
        private const string Soltar = "<script>if (!window.radDrop) { window.radDrop = true;"
            + " document.addEventListener('dragover', function (e) { if (window.radDrag) e.preventDefault(); });"
            + " document.addEventListener('drop', function (e) { var n = window.radDrag; if (n) { e.preventDefault(); window.radDrag = null;"
            + " window[n.getAttribute('data-drop')](n.title, e.target); } }); }</script>";

        public RadTreeView() : base(HtmlTextWriterTag.Ul)
        {
            Nodes = new RadTreeNodeCollection();
        }

        public RadTreeNodeCollection Nodes { get; private set; }

        /// <summary>
        /// The named page function is called here with the node's Value and the element under the
        /// drop; Telerik instead calls an OnClientNodeDropping handler with the tree and an
        /// event-arguments object.
        /// </summary>
        public string OnClientNodeDropping
        {
            get { return (string)ViewState["OnClientNodeDropping"]; }
            set { ViewState["OnClientNodeDropping"] = value; }
        }

        public IList<RadTreeNode> CheckedNodes
        {
            get { return Todos(Nodes).Where(n => n.Checked).ToList(); }
        }

        private static IEnumerable<RadTreeNode> Todos(IEnumerable<RadTreeNode> nodes)
        {
            return nodes.SelectMany(n => new[] { n }.Concat(Todos(n.Nodes)));
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), Guardar(Nodes));
        }

        protected override void LoadViewState(object savedState)
        {
            Pair estado = (Pair)savedState;
            base.LoadViewState(estado.First);
            Cargar(Nodes, (object[])estado.Second);
        }

        private static object[] Guardar(RadTreeNodeCollection nodes)
        {
            return nodes.Select(n => (object)new object[]
            {
                n.Text, n.Value, n.ImageUrl,
                n.Attributes.Keys.Cast<string>().SelectMany(k => new[] { k, n.Attributes[k] }).ToArray(),
                Guardar(n.Nodes)
            }).ToArray();
        }

        private static void Cargar(RadTreeNodeCollection nodes, object[] guardados)
        {
            foreach (object[] guardado in guardados)
            {
                RadTreeNode node = new RadTreeNode { Text = (string)guardado[0], Value = (string)guardado[1], ImageUrl = (string)guardado[2] };
                string[] atributos = (string[])guardado[3];
                for (int i = 0; i < atributos.Length; i += 2)
                {
                    node.Attributes[atributos[i]] = atributos[i + 1];
                }
                Cargar(node.Nodes, (object[])guardado[4]);
                nodes.Add(node);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] marcados = postCollection.GetValues(postDataKey) ?? new string[0];
            foreach (RadTreeNode node in Todos(Nodes))
            {
                node.Checked = marcados.Contains(node.Value);
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!string.IsNullOrEmpty(OnClientNodeDropping))
            {
                writer.Write(Soltar);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Pintar(writer, Nodes);
        }

        private void Pintar(HtmlTextWriter writer, RadTreeNodeCollection nodes)
        {
            foreach (RadTreeNode node in nodes)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                // This stub gives every node a checkbox, whereas Telerik's RadTreeView renders
                // checkboxes only when its CheckBoxes property is true, a property this stub
                // lacks.
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, node.Value);
                if (node.Checked)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(node.ImageUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, "");
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.Title, node.Value);
                if (!string.IsNullOrEmpty(OnClientNodeDropping))
                {
                    writer.AddAttribute("draggable", "true");
                    writer.AddAttribute("data-drop", OnClientNodeDropping);
                    writer.AddAttribute("ondragstart", "window.radDrag = this; event.dataTransfer.setData('text', this.title);");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(node.Text);
                writer.RenderEndTag();
                if (node.Nodes.Count > 0)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                    Pintar(writer, node.Nodes);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
