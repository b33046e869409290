// Stand-in for the phone's screen: what the Android renderers would draw, written as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Dialogs = Xamarin.Forms.Platform.Android.Dialogs;

namespace SYSALIX.Garsarel.ATeG.Mobile.Host
{
    static class Tela
    {
        const int MaxItens = 50;

        /// <summary>The top modal page, else MainPage; inside it the flyout when the menu is open, else the current page.</summary>
        public static Page PaginaVisivel()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modais = main.Navigation.ModalStack;
            Page pagina = modais.Count > 0 ? modais[modais.Count - 1] : main;
            while (true)
            {
                // When the flyout is open, only the flyout is printed, though on a device part of
                // the detail page would still show.
                if (pagina is FlyoutPage menu)
                    pagina = menu.IsPresented ? menu.Flyout : menu.Detail;
                else if (pagina is IPageContainer<Page> c && c.CurrentPage != null)
                    pagina = c.CurrentPage;
                else
                    return pagina;
            }
        }

        /// <summary>The page's named controls: its instance fields (XamlG's and hand-written) that hold an Element.</summary>
        static List<(string nome, Element elemento)> Campos(Page pagina)
        {
            var campos = new List<(string, Element)>();
            for (var tipo = pagina.GetType(); tipo != null && tipo.Assembly != typeof(Page).Assembly; tipo = tipo.BaseType)
                foreach (var campo in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (campo.GetValue(pagina) is Element e && !(e is Page))
                        campos.Add((campo.Name.StartsWith("<") ? campo.Name.Substring(1, campo.Name.IndexOf('>') - 1) : campo.Name, e)); // <Prop>k__BackingField
            return campos;
        }

        /// <summary>Each control once, by its x:Name when it has one (a page may also keep it in another field).</summary>
        public static IEnumerable<(string nome, Element elemento)> Nomeados(Page pagina) =>
            Campos(pagina).GroupBy(c => c.elemento)
                .Select(g => (g.OrderByDescending(c => XName(pagina, c.nome) == g.Key).First().nome, g.Key));

        static object XName(Page pagina, string nome)
        {
            try { return pagina.FindByName(nome); }
            catch (Exception) { return null; }
        }

        public static Element Achar(Page pagina, string nome)
        {
            if (pagina == null)
                return null;
            return Campos(pagina).Where(n => n.nome == nome).Select(n => n.elemento).FirstOrDefault()
                ?? BarraDeFerramentas(pagina).FirstOrDefault(t => t.Text == nome);
        }

        /// <summary>Shown: on this page, and it and every ancestor IsVisible.</summary>
        public static bool Visivel(Element e, Page pagina)
        {
            for (var x = e; x != null; x = x.Parent)
            {
                if (x is VisualElement v && !v.IsVisible)
                    return false;
                if (x == pagina)
                    return true;
            }
            return e is ToolbarItem t && BarraDeFerramentas(pagina).Contains(t);
        }

        // Android's action bar shows the toolbar items of the visible page and of the pages that hold it.
        static IEnumerable<ToolbarItem> BarraDeFerramentas(Page pagina)
        {
            for (Element x = pagina; x is Page p; x = x.Parent)
                foreach (var item in p.ToolbarItems)
                    yield return item;
        }

        public static string Texto()
        {
            var sb = new StringBuilder();
            var pagina = PaginaVisivel();
            if (pagina == null)
                return "(no page)\n";
            sb.Append($"== {pagina.Title} ({pagina.GetType().Name}) ==\n");
            // Only controls held in a field of the page are listed, so a view with no x:Name or
            // field does not appear, though a real screen would draw it.
            foreach (var (nome, elemento) in Nomeados(pagina))
            {
                if (elemento is ToolbarItem || !Visivel(elemento, pagina))
                    continue;
                var itens = Itens(elemento);
                sb.Append($"{nome}: {Descrever(elemento, itens.Count)}");
                if (elemento is VisualElement v && !v.IsEnabled)
                    sb.Append(" (disabled)");
                sb.Append('\n');
                for (int i = 0; i < itens.Count && i < MaxItens; i++)
                    sb.Append($"  [{i}] {itens[i]}\n");
                if (itens.Count > MaxItens)
                    sb.Append($"  ... {itens.Count - MaxItens} more\n");
            }
            var barra = BarraDeFerramentas(pagina).ToList();
            if (barra.Count > 0)
                sb.Append("toolbar: " + string.Join(" ", barra.Select(t => $"[{t.Text}]")) + "\n");
            Dialogo(sb, Dialogs.Current);
            return sb.ToString();
        }

        static void Dialogo(StringBuilder sb, object dialogo)
        {
            string Botoes(params string[] b) => string.Join(" ", b.Where(x => x != null).Select(x => $"[{x}]"));
            string Recuo(string t) => (t ?? "").Replace("\n", "\n   ");
            switch (dialogo)
            {
                case AlertArguments a:
                    sb.Append($"-- alert: {a.Title}\n   {Recuo(a.Message)}\n   {Botoes(a.Accept, a.Cancel)}\n");
                    break;
                case ActionSheetArguments s:
                    sb.Append($"-- action sheet: {s.Title}\n   {Botoes(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray())}\n");
                    break;
                case PromptArguments p:
                    sb.Append($"-- prompt: {p.Title}\n   {Recuo(p.Message)}\n   (answer TEXT) \"{p.InitialValue}\" {Botoes(p.Accept, p.Cancel)}\n");
                    break;
            }
        }

        static string Q(string s) => "\"" + (s ?? "") + "\"";

        static string Descrever(Element e, int nItens)
        {
            switch (e)
            {
                case Label l: return "Label " + Q(TextoDe(l));
                case Button b: return "Button " + Q(b.Text);
                case Entry en:
                    return "Entry " + Q(en.Text) + (en.IsPassword ? " (password)" : "")
                        + (string.IsNullOrEmpty(en.Text) && !string.IsNullOrEmpty(en.Placeholder) ? $" placeholder {Q(en.Placeholder)}" : "");
                case Editor ed: return "Editor " + Q(ed.Text);
                case SearchBar sbar: return "SearchBar " + Q(sbar.Text);
                case Switch sw: return "Switch " + (sw.IsToggled ? "on" : "off");
                case CheckBox cb: return "CheckBox " + (cb.IsChecked ? "on" : "off");
                case Picker p:
                    return "Picker " + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? Q(p.Items[p.SelectedIndex]) : "(none)") + $" of {nItens}";
                case DatePicker d: return "DatePicker " + d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case TimePicker t: return "TimePicker " + t.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                case ActivityIndicator ai: return "ActivityIndicator " + (ai.IsRunning ? "running" : "stopped");
                case ProgressBar pb: return "ProgressBar " + pb.Progress.ToString("0.##", CultureInfo.InvariantCulture);
                // Only a file source is named; an image from a URI, stream or resource shows as a
                // bare Image.
                case Image img: return "Image" + (img.Source is FileImageSource f ? " " + f.File : "");
                case WebView w: return "WebView " + Q((w.Source as UrlWebViewSource)?.Url ?? (w.Source as HtmlWebViewSource)?.Html);
                case ListView _: return $"ListView {nItens} items";
                case TextCell tc: return "TextCell " + Q(tc.Text) + (string.IsNullOrEmpty(tc.Detail) ? "" : " / " + Q(tc.Detail));
                case SwitchCell sc: return "SwitchCell " + Q(sc.Text) + (sc.On ? " on" : " off");
                case EntryCell ec: return "EntryCell " + Q(ec.Label) + " " + Q(ec.Text);
                case ViewCell vc: return "ViewCell " + Q(Textos(vc.View));
                case TapGestureRecognizer _: return "tap (on " + e.Parent?.GetType().Name + ")";
            }
            string tipo = e.GetType().Name;
            if (Propriedade(e, "ItemsSource") != null || Propriedade(e, "ItemTemplate") != null)
                return $"{tipo} {nItens} items";
            foreach (var nome in new[] { "Text", "BadgeText" })
                if (e.GetType().GetProperty(nome)?.GetValue(e) is string s)
                    return $"{tipo} {Q(s)}";
            return tipo;
        }

        static object Propriedade(object o, string nome) => o.GetType().GetProperty(nome)?.GetValue(o);

        static string TextoDe(Label l) =>
            l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        /// <summary>The texts of the shown Labels in a view (or a cell), in order, joined.</summary>
        public static string Textos(Element raiz)
        {
            var textos = new List<string>();
            void Visitar(Element e)
            {
                if (e == null || e is VisualElement v && !v.IsVisible)
                    return;
                // Only Labels and TextCells give text here. The text of a Button, Entry or other
                // view inside a row or cell is not read, though a device would show it.
                if (e is Label l && !string.IsNullOrEmpty(TextoDe(l)))
                    textos.Add(TextoDe(l));
                if (e is TextCell tc)
                    textos.AddRange(new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                foreach (var filho in ((IElementController)e).LogicalChildren)
                    Visitar(filho);
            }
            Visitar(raiz);
            return string.Join(" | ", textos);
        }

        /// <summary>The items a list shows, each drawn through its ItemTemplate and read as its Labels' texts.</summary>
        public static List<string> Itens(Element lista)
        {
            if (lista is Picker picker)
                return picker.Items.ToList();
            if (lista is ListView lv)
            {
                var celulas = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                return Enumerable.Range(0, celulas.Count).Select(i => Textos(celulas[i])).ToList();
            }
            if (!(Propriedade(lista, "ItemsSource") is IEnumerable fonte))
                return new List<string>();
            var modelo = Propriedade(lista, "ItemTemplate") as DataTemplate;
            // Every item of the source is drawn through the template, not only the rows a real
            // screen would have room for. Texto then prints at most MaxItens of them.
            return fonte.Cast<object>().Select(item => Desenhar(lista, modelo, item)).ToList();
        }

        static string Desenhar(Element lista, DataTemplate modelo, object item)
        {
            if (modelo is DataTemplateSelector seletor)
                modelo = seletor.SelectTemplate(item, lista);
            if (modelo == null)
                return item?.ToString();
            var conteudo = (Element)modelo.CreateContent();
            conteudo.BindingContext = item;
            conteudo.Parent = lista;
            return Textos(conteudo);
        }

        public static IList ItensDaFonte(Element lista) =>
            (Propriedade(lista, "ItemsSource") as IEnumerable)?.Cast<object>().ToList()
            ?? throw new InvalidOperationException($"{lista.GetType().Name} has no items.");
    }
}
