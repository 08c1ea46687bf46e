-- Sample rows: a plain station at K0+100, a fenced station at K0+300 with an equipment set and a tower.
insert into nav_file values ('CC01', 'RP01', 'CC优化与设计文件', 'sample.dgn');
insert into route values ('R01', '正线');
insert into comm_bstation (bstation_code, bstation_no, rail_point_code, route_code, station, offset_distance,
  angle_with_route, altitude, relative_altitude, site_area, door_side, door_type) values
  ('B01', '基站1', 'RP01', 'R01', 'K0+100', 5, 90, 9999, 0.3, '', 0, '基站.dgnlib\门'),
  ('B02', '基站2', 'RP01', 'R01', 'K0+300', 5, 0, 9999, 0, '20/10', 2, '');
insert into comm_bstation_set values ('S01', 'B02', '机柜1', '基站.dgnlib\基础', '基站.dgnlib\机柜', 5, 5, 90),
  ('T01', 'B02', '铁塔1', '', '通信铁塔', 9999, 9999, 0);
insert into comm_tower values ('T01', '基站.dgnlib\基础', '基站.dgnlib\铁塔', '12/12', 4, '基站.dgnlib\门',
  'K0+500', -20, 0, 9999, 0);
