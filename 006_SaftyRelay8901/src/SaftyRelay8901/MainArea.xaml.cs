using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using LocalTool;

namespace SaftyRelay8901
{
    /// <summary>
    /// MainArea.xaml 的交互逻辑
    /// </summary>
    public partial class MainArea : UserControl
    {
        // [클래스 전역]
        // 캔버스 엔진
        WorkviewOperation.CCanvasEngine m_cCanvasEngine;


        #region  [생성자]
        //===================================================================================================
        // 생성자
        public MainArea(WorkviewOperation.CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();
            
            // Every mouse handler below forwards to this engine, and this constructor is the only
            // place it is set, so it must be non-null when the control is created.
            m_cCanvasEngine = cCanvasEngine;
        }

        //===================================================================================================
        #endregion [생성자]


        #region [이벤트 핸들러 함수]

        //===================================================================================================
        // 마우스 움직임
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseMove_Mainwindow();
        }

        //===================================================================================================
        // 마우스 Length Out
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseLeave_Mainwindow();
        }

        //===================================================================================================
        // 마우스 Length Enter
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            m_cCanvasEngine.OnMouseEnter_Mainwindow();
        }

        //===================================================================================================
        // 키 이벤트 핸들러
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // This reads the live keyboard state rather than e.Key, so Z or Y must be held
            // together with either Ctrl key. Z is checked first, so holding both undoes.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.Z))
                {
                    // The undo stack is a static on CCanvasEngine and is shared by every engine,
                    // not owned by m_cCanvasEngine.
                    WorkviewOperation.CCanvasEngine.m_cUndoRedoStack.Undo();
                }
                else if (Keyboard.IsKeyDown(Key.Y))
                {
                    WorkviewOperation.CCanvasEngine.m_cUndoRedoStack.Redo();
                }
            }
        }

        #endregion [이벤트 핸들러 함수]


        #region [Public 함수]

        //===================================================================================================
        // Mode가 시뮬레이트 모드로 전환..
        public void Mode_Simulate_ON()
        {
            // Simulate mode collapses the right dock to zero width and hides the module list.
            // Mode_Simulate_OFF restores both.
            m_RightDocking.Width = new GridLength(0);
            m_ModuleList.Visibility = System.Windows.Visibility.Collapsed;
        }

        //===================================================================================================
        // Mode가 시뮬레이트 밖으로 전환 
        public void Mode_Simulate_OFF()
        {
            // 302 is a star weight that is shared in proportion with the other star columns, not a
            // pixel width.
            m_RightDocking.Width = new GridLength(302, GridUnitType.Star);
            m_ModuleList.Visibility = System.Windows.Visibility.Visible;
        }

        //===================================================================================================
        // Mode가 모니터 모드로 전환..
        public void Mode_Monitor_ON()
        {
            // Monitor ON and OFF both set the same width and never touch the module list's
            // visibility.
            m_RightDocking.Width = new GridLength(302, GridUnitType.Star);
        }

        //===================================================================================================
        // Mode가 모니터 밖으로 전환 
        public void Mode_Monitor_OFF()
        {
            m_RightDocking.Width = new GridLength(302, GridUnitType.Star);
        }

        //===================================================================================================
        // UI 색상을 전체적으로 바꾸어준다.
        // 프로젝트 상태를 나타내는 UI에 그림자가 표시되고 있다.
        public void SetStatusTheme(Color color)
        {
            c_DropShowEffect.Color = color;
            c_StatusColorEffect.Background = new SolidColorBrush(color);
            // A frozen brush cannot be modified, so each call builds a new brush instead of
            // recoloring the old one.
            c_StatusColorEffect.Background.Freeze();
        }
        #endregion [Public 함수]


        #region [설정자, 조정자]

        //===================================================================================================
        // 마우스 클릭
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnMouseLeftButtonUp();
            // The cursor is reset here as well, because a thumb may have set a resize cursor and
            // the release can happen off the thumb, where Thumb_MouseLeave does not fire.
            this.Cursor = Cursors.Arrow;
        }

        //===================================================================================================
        // 마우스 버튼 업 이벤트
        public void OnMouseLeftButtonUp()
        {
            m_cCanvasEngine.OnMouseLeftButtonUp_Mainwindow();
        }

        //===================================================================================================
        // 세 개의 Thumb이 그룹을 지어 동작함.
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            OnDragDelta(e);
        }

        //===================================================================================================
        // 마우스 커서가 Thumb 그룹에 들어오면 마우스 커서 기호를 방향에 따라 변경시킴.
        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // This relies on e.Source being a Thumb whose Name matches the XAML. A renamed thumb
            // falls through every case and keeps the current cursor.
            string strThumbName = ((Thumb)e.Source).Name;

            switch (strThumbName)
            {
                case "ThumbBetWorkOutput":
                    // This thumb splits the view vertically, so it drags up and down.
                    this.Cursor = Cursors.SizeNS;
                    break;

                case "ThumbBetOutputInform":
                case "ThumbBetWorkMod":
                    this.Cursor = Cursors.SizeWE;
                    break;
            }
        }

        //===================================================================================================
        // 마우스 커서가 Thumb 그룹에서 떠나면 기본 마우스 커서 기호로 변경 시킴.
        private void Thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        //===================================================================================================
        // 세 개의 Thumb을 다루는 핸들러
        private void OnDragDelta(DragDeltaEventArgs e)
        {
            // The same name matching as Thumb_MouseEnter applies, so a thumb with an unknown name
            // is ignored during drag.
            string strThumbName = ((Thumb)e.Source).Name;

            switch (strThumbName)
            {
                // 워크뷰와 모듈 리스트의 그룹 Thumb 및 해당 그룹 관련 로직
                case "ThumbBetWorkMod":
                    Delta_WorkAndModulelist();
                    break;

                // 워크뷰와 아웃풋뷰의 그룹 Thumb 및 해당 그룹 관련 로직
                case "ThumbBetWorkOutput":
                    Delta_WorkAndOutputConcole();
                    break;

                // 콘솔과 지도/정보창의 그룹 Thumb 및 해당 그룹 관련 로직
                case "ThumbBetOutputInform":
                    Delta_OutputConcoleInform();
                    break;
            }
        }

        //===================================================================================================
        // 워크뷰와 모듈리스트 사이에 있는 Thumb 이벤트 핸들러. 로직 핸들러 함수
        private void Delta_WorkAndModulelist()
        {
            // 변수 선언 및 초기화
            double newWidthRightDocking;
            // The position is relative to m_MainArea, so the dock width is the distance from the
            // mouse to the right edge. With ActualWidth 1000 and X 700, the width is 300. The
            // result is kept in [20, ActualWidth], and 20 wins if the area is narrower than 20.
            // The width then becomes absolute pixels instead of the star weight.
            Point pointMousePosition = Mouse.GetPosition(this.m_MainArea);

            // 마우스 포지션 상태 예외처리
            {
                // X 축 위치는 0보다 항상 크게 예외 처리
                if (pointMousePosition.X < 0)
                    pointMousePosition.X = 0;
            }

            // 그리드에 필요한 치수 계산
            newWidthRightDocking = m_MainArea.ActualWidth - pointMousePosition.X;

            // 그리드 치수 계산에 대한 예외처리
            {
                // 그리드의 치수는 항상 0보다 크게.
                if (newWidthRightDocking < 0)
                    newWidthRightDocking = 0;
                else if (newWidthRightDocking > m_MainArea.ActualWidth)
                    newWidthRightDocking = m_MainArea.ActualWidth;

                // 그리드 UI 사이즈는 버튼이 컨트롤 가능한 최소한의 공간이상으로 다룬다.
                if (newWidthRightDocking < 20)
                    newWidthRightDocking = 20;
            }

            // 치수 조절
            m_RightDocking.Width = new GridLength(newWidthRightDocking);
        }

        //===================================================================================================
        // 워크뷰와 아웃풋콘솔 사이에 있는 Thumb 이벤트 핸들러. 로직 핸들러 함수
        private void Delta_WorkAndOutputConcole()
        {
            double newHeightTopDocking;
            // The top height is the mouse Y, capped at ActualHeight - 40 so the console keeps 40
            // px, then floored at 11. With ActualHeight 600 and Y 590, the height is 560. When
            // ActualHeight is below 51, the floor of 11 overrides the cap.
            Point pointMousePosition = Mouse.GetPosition(this.m_MainArea);

            // 마우스 포지션 상태 예외처리
            {
                // Y 축 위치는 0보다 항상 크게 예외 처리
                if (pointMousePosition.Y < 0)
                    pointMousePosition.Y = 0;
            }

            // 그리드에 필요한 치수 계산
            newHeightTopDocking = pointMousePosition.Y;

            // 그리드 치수 계산에 대한 예외처리
            {
                // 그리드의 치수는 항상 0보다 크게.
                if (newHeightTopDocking < 0)
                    newHeightTopDocking = 0;
                else if (newHeightTopDocking > (m_MainArea.ActualHeight - 40))
                    newHeightTopDocking = m_MainArea.ActualHeight - 40;

                // 그리드 UI 사이즈는 버튼이 컨트롤 가능한 최소한의 공간이상으로 다룬다.
                if (newHeightTopDocking < 11)
                    newHeightTopDocking = 11;
            }

            m_TopDocking.Height = new GridLength(newHeightTopDocking);
            // OutConsle과 지도/정보 콘솔이 같은 공간을 차지하므로 계산된 값을 토대로 지도의 사이즈를 재조정 해준다.
            Adjustment_Thumbnail();
        }

        //===================================================================================================
        // 아웃풋콘솔과 지도/정보창 사이에 있는 Thumb 이벤트 핸들러. 로직 핸들러 함수
        private void Delta_OutputConcoleInform()
        {
            // 아웃풋콘솔에서의 마우스 포지션을 지역변수에 저장.
            // 계산된 좌표을 아웃풋씬솔의 사이즈에 적용할 예정이기 때문에 아웃풋콘솔을 기준으로 하는 마우스 포지션 값을 가져 온다.
            Point pointMousePosition = Mouse.GetPosition(this.m_BottomConcole);

            // 마우스 포지션 상태 예외처리
            {
                // X 축 위치는 0보다 항상 크게 예외 처리
                if (pointMousePosition.X < 0)
                    pointMousePosition.X = 0;
                // 아웃풋 콘솔의 길이를 벗어나지 않게 예외 처리
                else if (pointMousePosition.X > m_BottomConcole.ActualWidth)
                    pointMousePosition.X = (m_BottomConcole.ActualWidth - 20);
            }

            // 계산된 결과 적용
            m_bottomLeft.Width = new GridLength(pointMousePosition.X);
        }

        //===================================================================================================
        // 지도의 창 크기에 맞게 지도 사이즈를 재 조정해줌
        public void Adjustment_Thumbnail()
        {
            // 조정할 지도 창의 가로 세로 비율
            double ratioSize = m_Thumbnail.ActualWidth / m_Thumbnail.ActualHeight;


            // 가로 길이에 맞춘다.
            if (((Map.ActualWidth - 4) / ratioSize) < Map.ActualHeight - 40)
            {
                // The thumbnail is fitted by width when the height that width implies fits inside
                // Map minus 40 px; otherwise it is fitted by height. The ratio comes from the
                // thumbnail's current size, so its aspect is kept. With Map 404x340 and ratio 2,
                // the width is 400 and the height is 200, which is under 300, so it fits by width.
                double newWidthSize = (Map.ActualWidth - 4);
                // The floor of 1 keeps the size positive when Map is smaller than its 4 px margin.
                if (newWidthSize <= 0)
                    newWidthSize = 1;

                m_Thumbnail.Width = newWidthSize;
                m_Thumbnail.Height = (newWidthSize) / ratioSize;
            }
            // 세로 길이에 맞춘다.
            else
            {
                // With Map 204x140 and ratio 2, the implied height of 100 exceeds 100 - 0? No: 200
                // / 2 = 100 is not below 100, so the height is 100 and the width is 200.
                double newHeightSize = Map.ActualHeight - 40;
                if (newHeightSize <= 0)
                    newHeightSize = 1;

                m_Thumbnail.Height = newHeightSize;
                m_Thumbnail.Width = newHeightSize * ratioSize;
            }
        }

        //===================================================================================================
        private void M_Thumbnail_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        //===================================================================================================
        // 컨트롤의 사이즈가 변경될 때 로직.
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The thumbnail is fitted again on every resize of the control, not only after thumb
            // drags.
            Adjustment_Thumbnail();
        }

        //===================================================================================================
        #endregion [설정자, 조정자]
    }
}
