// Stand-in for the finger on the phone's screen: what a touch on each kind of control makes the renderers do.
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Host
{
    static class Dedo
    {
        public static void Tocar(Element e)
        {
            switch (e)
            {
                case Button b:
                    b.SendClicked();
                    return;
                case ImageButton ib:
                    ib.SendClicked();
                    return;
                case TapGestureRecognizer g:
                    g.SendTapped((View)g.Parent);
                    return;
                case MenuItem m:
                    ((IMenuItemController)m).Activate();
                    return;
                case Cell c when c.Parent is ListView lista:
                    int indice = Tela.ItensDaFonte(lista).IndexOf(c.BindingContext);
                    lista.NotifyRowTapped(indice, c);
                    return;
                case Cell c:
                    // TableView rows: the cell's own tap (Tapped event, TextCell's Command).
                    typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                    return;
            }
            // Any other view: the nearest tap gesture, on it or on a view that holds it.
            for (var x = e; x != null; x = x.Parent)
                if (x is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer toque)
                {
                    toque.SendTapped(v);
                    return;
                }
            // A phone ignores a tap on a view that has nothing to do, but here the tap fails with
            // an error.
            throw new InvalidOperationException($"Nothing happens when a {e.GetType().Name} is tapped.");
        }

        /// <summary>
        /// A touch inside row <paramref name="indice"/> of a list: on the row's own tap area (a check box), or, with
        /// "left"/"right", on the button that swiping the row that way reveals (LeftSwipeTemplate/RightSwipeTemplate).
        /// </summary>
        public static void TocarLinha(Element lista, int indice, string lado)
        {
            var item = Tela.ItensDaFonte(lista)[indice];
            var modelo = lista.GetType().GetProperty(lado == null ? "ItemTemplate" : lado == "left" ? "LeftSwipeTemplate" : "RightSwipeTemplate")?.GetValue(lista) as DataTemplate;
            if (modelo is DataTemplateSelector seletor)
                modelo = seletor.SelectTemplate(item, lista);
            // The row that is touched is a new copy built from the template and bound to the item.
            // It is not a row already on screen, so anything held only in a shown row's views is
            // not seen.
            var linha = (Element)(modelo ?? throw new InvalidOperationException($"The row has no {lado ?? "item"} template.")).CreateContent();
            linha.BindingContext = item;
            linha.Parent = lista;
            View Achar(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? v
                : ((IElementController)e).LogicalChildren.Select(Achar).FirstOrDefault(x => x != null);
            Tocar(Achar(linha) ?? throw new InvalidOperationException("Nothing happens when that row is tapped."));
        }

        public static void Digitar(Element e, string texto)
        {
            if (!(e is InputView campo))
                throw new InvalidOperationException($"Cannot type into a {e.GetType().Name}.");
            // The whole text is set in one assignment, so TextChanged is raised once, while a
            // device keyboard changes the text key by key.
            campo.Text = texto;
        }

        public static void Concluir(Element e)
        {
            switch (e)
            {
                case Entry en: en.SendCompleted(); break;
                case Editor ed: ed.SendCompleted(); break;
                case SearchBar sb: sb.OnSearchButtonPressed(); break;
                default: throw new InvalidOperationException($"A {e.GetType().Name} has no keyboard to complete.");
            }
        }

        public static void Escolher(Element e, int indice)
        {
            if (e is Picker picker)
            {
                if (indice < 0 || indice >= picker.Items.Count)
                    throw new ArgumentOutOfRangeException(nameof(indice), $"The picker has {picker.Items.Count} items.");
                // The index is set directly, with no picker dialog opened or confirmed as on a
                // device.
                picker.SelectedIndex = indice;
                return;
            }
            var itens = Tela.ItensDaFonte(e);
            if (indice < 0 || indice >= itens.Count)
                throw new ArgumentOutOfRangeException(nameof(indice), $"The list has {itens.Count} items.");
            switch (e)
            {
                case ListView lista:
                    lista.NotifyRowTapped(indice, ((ITemplatedItemsView<Cell>)lista).TemplatedItems[indice]);
                    break;
                case SelectableItemsView selecionavel:
                    selecionavel.SelectedItem = itens[indice];
                    break;
                default:
                    Chamar(e, "RaiseItemTapped", itens[indice]);
                    break;
            }
        }

        public static void Data(Element e, DateTime data)
        {
            if (e is DatePicker picker)
                picker.Date = data;
            else
                Chamar(e, "RaiseCalendarTapped", data);
        }

        public static void Arrastar(Element e, int de, int para) => Chamar(e, "RaiseItemDragging", de, para);

        public static void Alternar(Element e)
        {
            switch (e)
            {
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
                case SwitchCell sc: sc.On = !sc.On; break;
                default: throw new InvalidOperationException($"A {e.GetType().Name} cannot be toggled.");
            }
        }

        // The Syncfusion stand-ins raise their events through public methods of these names.
        static void Chamar(Element e, string metodo, params object[] argumentos)
        {
            var m = e.GetType().GetMethod(metodo)
                ?? throw new InvalidOperationException($"A {e.GetType().Name} does not support this ({metodo}).");
            try
            {
                m.Invoke(e, argumentos);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
