/*
 * A WPF content control that pops up as a balloon on a Canvas, places itself relative to a point
 * and hides again on a timer or from its close button. The arrow position drives the layout.
 * Setting it, or loading the control, runs CalcularMargenes, which fills the shadow, content and
 * close-button margin dependency properties. Show reads the arrow position again in
 * CalcularPosicion to shift the Canvas coordinates. The timed Show overload arms a DispatcherTimer
 * whose tick calls Hide, and Hide stops that timer. The template's BotonCerrar button, hooked up
 * in OnApplyTemplate, hides the panel when AutoHide is set and then raises OnPanelClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DrabeDex
{
  public class BalloonPanel : ContentControl
  {
      #region dependency properties

      /// <summary>
      /// The static readonly property fields have no initializers and get their values only here.
      /// AutoHide defaults to true and ShowBotonCerrar to false. Overriding DefaultStyleKey makes
      /// WPF look for a style keyed by the BalloonPanel type rather than the ContentControl one.
      /// </summary>
      static BalloonPanel()
      {
          AutoHideProperty =
              DependencyProperty.Register("AutoHide", typeof(bool), typeof(BalloonPanel), new PropertyMetadata(true));

          // Only a changed callback is given, so every new value re-runs CalcularMargenes and
          // redraws the control.
          PosicionFlechaProperty =
              DependencyProperty.Register("PosicionFlecha", typeof(PosicionFlecha), typeof(BalloonPanel),
                                          new PropertyMetadata(PosicionFlecha_changed));

          MargenSombraProperty =
              DependencyProperty.Register("MargenSombra", typeof(Thickness), typeof(BalloonPanel));

          MargenContenidoProperty =
              DependencyProperty.Register("MargenContenido", typeof(Thickness), typeof(BalloonPanel));

          ShowBotonCerrarProperty =
              DependencyProperty.Register("ShowBotonCerrar", typeof(bool), typeof(BalloonPanel), 
                                          new PropertyMetadata(false));

          MargenBotonCerrarProperty =
              DependencyProperty.Register("MargenBotonCerrar", typeof(Thickness), typeof(BalloonPanel));

          FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BalloonPanel), new FrameworkPropertyMetadata(typeof(BalloonPanel)));
      }

      public BalloonPanel()
      {
          // Focusable is needed so the Focus() calls in Show can give the balloon keyboard focus.
          this.Focusable = true;

          // The timer is bound to this control's dispatcher, so Tick runs on the UI thread and can
          // set Visibility directly; it stays idle until a timed Show arms it.
          FTimer = new DispatcherTimer(DispatcherPriority.Background, this.Dispatcher);
          FTimer.IsEnabled = false;
          FTimer.Tick += new EventHandler(FTimer_Tick);

          this.Loaded += new RoutedEventHandler(BalloonPanel_Loaded);
      }

      /// <summary>
      /// The changed callback fires only when the value changes, so a panel whose arrow position is
      /// never set still gets its margins here.
      /// </summary>
      private void BalloonPanel_Loaded(object sender, RoutedEventArgs e)
      {
          CalcularMargenes(this.PosicionFlecha);
      }

      #endregion

      #region PROPIEDADES
  
      public static readonly DependencyProperty AutoHideProperty;

      public static readonly DependencyProperty PosicionFlechaProperty;

      public static readonly DependencyProperty MargenSombraProperty;

      public static readonly DependencyProperty MargenContenidoProperty;

      public static readonly DependencyProperty ShowBotonCerrarProperty;

      public static readonly DependencyProperty MargenBotonCerrarProperty;

      //---------------------------------------------------------------

      private System.Windows.Threading.DispatcherTimer FTimer;
      private Button FBotonCerrar;
      /// <summary>
      /// This is the backing delegate for OnPanelClosed, invoked by the close-button handler.
      /// </summary>
      private EventHandler FPanelClosed;

      #endregion

     #region NOTIFICACIONES
      /// <summary>
      /// Subscriptions are added and removed under a lock on the instance.
      /// </summary>
      public event System.EventHandler OnPanelClosed
      {
          add
          {
              lock(this)
              {
                  FPanelClosed += value;
              }
          }
          remove
          {
              lock(this)
              {
                   FPanelClosed -= value;
              }
          }
      }

      #endregion

      #region props
       public bool AutoHide
       {
           get
           {
               return (bool) GetValue(BalloonPanel.AutoHideProperty);
           }
           set
           {
               SetValue(BalloonPanel.AutoHideProperty, value);
           }
       }
      
      public PosicionFlecha PosicionFlecha 
      { 
          get
          {
              return (PosicionFlecha)GetValue(PosicionFlechaProperty);
          }
          set
          {
              SetValue(PosicionFlechaProperty, value);
          }
      }

      /// <summary>
      /// Maps an arrow position to three Thickness values. Branches that set only some of the
      /// values leave the others as they were: ArribaDcha sets only the close-button margin, and
      /// None leaves MargenContenido untouched. Positions not listed change nothing.
      /// </summary>
      private void CalcularMargenes(PosicionFlecha posicion)
      {
          switch (posicion)
          {
              case PosicionFlecha.DchaArriba:
              case PosicionFlecha.DchaCentro:
                  this.MargenSombra = new Thickness(-5, 0, 35, -5);
                  this.MargenContenido = new Thickness(15, 10, 55, 15);
                  this.MargenBotonCerrar = new Thickness(0, 5, 50, 0);
                  break;
              case PosicionFlecha.DchaAbajo:
                  this.MargenSombra = new Thickness(-5, 0, 35, -5);
                  this.MargenContenido = new Thickness(15, 10, 55, 15);
                  this.MargenBotonCerrar = new Thickness(0, 5, 50, 0);
                  break;
              case PosicionFlecha.IzdaArriba:
              case PosicionFlecha.IzdaCentro:
              case PosicionFlecha.IzdaAbajo:
                  this.MargenSombra = new Thickness(35, 0, -5, -2);
                  this.MargenContenido = new Thickness(55, 15, 15, 15);
                  this.MargenBotonCerrar = new Thickness(0, 5, 10, 0);
                  break;
              case PosicionFlecha.AbajoDcha:
                  this.MargenSombra = new Thickness(0, 0, 0, 5);
                  this.MargenContenido = new Thickness(15, 15, 0, 15);
                  this.MargenBotonCerrar = new Thickness(0, 5, 10, 0);
                  break;
              case PosicionFlecha.AbajoIzda:
              case PosicionFlecha.AbajoCentro:
                  this.MargenSombra = new Thickness(5, 15, -10, 20);
                  this.MargenContenido = new Thickness(10, 10, 10, 10);
                  this.MargenBotonCerrar = new Thickness(0, 5, 10, 0);
                  break;
              case PosicionFlecha.ArribaIzda:
                  this.MargenSombra = new Thickness(5, 20, -5, -5);
                  this.MargenContenido = new Thickness(15, 10, 15, 15);
                  this.MargenBotonCerrar = new Thickness(0, 25, 10, 0);
                  break;
              case PosicionFlecha.ArribaCentro:
                  this.MargenSombra = new Thickness(0, 25, -5, -2);
                  this.MargenContenido = new Thickness(15, 35, 15, 15);
                  this.MargenBotonCerrar = new Thickness(0, 25, 25, 0);
                  break;
              case PosicionFlecha.ArribaDcha:
                  this.MargenBotonCerrar = new Thickness(0, 15, 0, 0);
                  break;
              case PosicionFlecha.None:
                   this.MargenBotonCerrar = new Thickness(0, 3, 5, 0);
                   this.MargenSombra = new Thickness(5, 5, -3, 18);
                  break;
          }
      }

      /// <summary>
      /// The cast holds because the property is registered with BalloonPanel as its owner, so it is
      /// only set on BalloonPanel instances.
      /// </summary>
      private static void PosicionFlecha_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
          BalloonPanel bp = (BalloonPanel) d;
          bp.CalcularMargenes((PosicionFlecha) e.NewValue);
          bp.InvalidateVisual();
      }

      public Thickness MargenSombra 
      { 
          get
          {
              return (Thickness) GetValue(MargenSombraProperty);
          }
          set
          {
              SetValue(MargenSombraProperty, value);
          }
      }
      
      public Thickness MargenContenido 
      { 
          get
          {
              return (Thickness) GetValue(MargenContenidoProperty);
          }
          set
          {
              SetValue(MargenContenidoProperty, value);
          }
      }

      public bool ShowBotonCerrar
      {
          get
          {
              return (bool)GetValue(ShowBotonCerrarProperty);
          }
          set
          {
              SetValue(ShowBotonCerrarProperty, value);
          }
      }
      
      public Thickness MargenBotonCerrar
      {
          get
          {
              return (Thickness)GetValue(MargenBotonCerrarProperty);
          }
          set
          {
              SetValue(MargenBotonCerrarProperty, value);
          }
      }
      
      #endregion

      #region Privados

      /// <summary>
      /// Turns the point the arrow should touch into the Canvas top-left using Width and Height.
      /// Example: DchaAbajo with Width 300, Height 200 and point (700,500) gives (700−300,
      /// 500−200+40) = (400,340). Positions without a case return the point unchanged.
      /// </summary>
      private Point CalcularPosicion(Point posicion)
      {
          Point nuevaPosicion = new Point(posicion.X, posicion.Y);

          switch (this.PosicionFlecha)
          {
              case PosicionFlecha.IzdaArriba:
                  nuevaPosicion.X = posicion.X;
                  nuevaPosicion.Y = posicion.Y - 40; ;
                  break;
              case PosicionFlecha.IzdaAbajo:
                  nuevaPosicion.X = posicion.X;
                  nuevaPosicion.Y = posicion.Y - this.Height + 40;
                  break;
              case PosicionFlecha.DchaArriba:
                  nuevaPosicion.X = posicion.X - this.Width;
                  nuevaPosicion.Y = posicion.Y - 40;
                  break;
              case PosicionFlecha.DchaAbajo:
                  nuevaPosicion.X = posicion.X - this.Width;
                  nuevaPosicion.Y = posicion.Y - this.Height + 40;
                  break;
              case PosicionFlecha.AbajoDcha:
                  nuevaPosicion.X = posicion.X - this.Width + 40;
                  nuevaPosicion.Y = posicion.Y - this.Height;
                  break;
          }

          return nuevaPosicion;
      }

      #endregion

      #region privados


      /// <summary>
      /// Hide stops the timer, so each timed Show fires this handler once.
      /// </summary>
      void FTimer_Tick(object sender, EventArgs e)
      {
          this.Hide();
      }
      #endregion
      
      #region PUBLICOS

      /// <summary>
      /// Makes the panel visible and focused without moving, animating or arming the timer.
      /// </summary>
      public void Show()
      {
          this.Visibility = Visibility.Visible;
          this.Focus();
      }

      /// <summary>
      /// With colocarFlecha, the point picks the arrow: X above 512 gives a Dcha position and
      /// otherwise Izda, while Y below 384 gives Arriba and otherwise Abajo. For example, (600,200)
      /// gives DchaArriba and is then moved to (600 − Width, 160). The arrow must be set first,
      /// because CalcularPosicion reads it.
      /// </summary>
      public void Show(Point posicion, bool colocarFlecha)
      {
          if (colocarFlecha)
          {
              if (posicion.X > 512)
              {
                  this.PosicionFlecha = posicion.Y < 384 ? PosicionFlecha.DchaArriba : PosicionFlecha.DchaAbajo;
              }
              else
              {
                  this.PosicionFlecha = posicion.Y < 384 ? PosicionFlecha.IzdaArriba : PosicionFlecha.IzdaAbajo;
              }
          }
          posicion = this.CalcularPosicion(posicion);

          Canvas.SetLeft(this, posicion.X);
          Canvas.SetTop(this, posicion.Y);

          this.Visibility = Visibility.Visible;

          // animaremos la escala
          ScaleTransform st = new ScaleTransform();
          // The scale is centred on the size from the last layout pass.
          st.CenterX = this.ActualWidth / 2;
          st.CenterY = this.ActualHeight / 2;

          // A single 0-to-1 animation over 300 ms drives both axes, so the balloon grows uniformly
          // from nothing; each call installs a fresh transform.
          DoubleAnimation da = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(300)));
          this.RenderTransform = st;
          this.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, da);
          this.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, da);

          this.Focus();
      }

      /// <summary>
      /// The timer is armed before showing. About duracionVisibilidad milliseconds later,
      /// FTimer_Tick hides the panel unless Hide has already stopped the timer.
      /// </summary>
      public void Show(Point posicion, bool colocarFlecha, double duracionVisibilidad)
      {
          FTimer.Interval = TimeSpan.FromMilliseconds(duracionVisibilidad);
          FTimer.IsEnabled = true;
          FTimer.Start();
          this.Show(posicion, colocarFlecha);
      }

      /// <summary>
      /// Collapsed removes the panel from layout. Stopping the timer keeps a pending tick from
      /// hiding a later show.
      /// </summary>
      public void Hide()
      {
          this.Visibility = Visibility.Collapsed;
          if (FTimer != null)
          {
              FTimer.Stop();
          }
      }

      /// <summary>
      /// If the template has no part named BotonCerrar, the close button simply does nothing.
      /// </summary>
      public override void OnApplyTemplate()
      {
          FBotonCerrar = Template.FindName("BotonCerrar", this) as Button;
          if(FBotonCerrar != null)
          {
              FBotonCerrar.Click += new RoutedEventHandler(FBotonCerrar_Click);
          }
          base.OnApplyTemplate();
      }

      /// <summary>
      /// AutoHide decides only whether the panel hides itself. The event is raised either way, so
      /// listeners can react. Marking the click handled stops it from bubbling further.
      /// </summary>
      void FBotonCerrar_Click(object sender, RoutedEventArgs e)
      {
          if(AutoHide)
          {
              this.Hide();
          }
          if(FPanelClosed != null)
          {
              FPanelClosed(this, new EventArgs());
          }
          e.Handled = true;
      }
      #endregion
    }
}
